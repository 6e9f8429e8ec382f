/*
 * Finds geometry format factories in the current GeoFormatManager, STL for import and a saveable
 * spike_s1 factory for export, and runs an open dialog filtered to the import formats.
 */
using Renletec.Common.Prism.Services;
using Rig.Interop;
using System;
using System.Linq;

namespace Rig.GeoExchange
{
    public static class ImportHelper
    {
        private static GeoFormatFactory[] ResolveImportFormats()
        {
            return (from f in GeoFormatManager.Current.Factories
                    where f.TypeName.Equals("rig://format/stl")
                    select f).ToArray();
        }

        public static GeoFormatFactory ResolveExportFormat()
        {
            // Returns null when no factory is both saveable and of that type.
            return GeoFormatManager.Current.Factories.FirstOrDefault(f => f.Caps.HasFlag(Rig.Interop.Com.ParserCaps.kParserIsSaveable) && f.TypeName.Equals("rig://format/spike_s1"));
        }

        public static Tuple<GeoFormatFactory, string> OpenFileForImport(string initialDirectory, IInteractivityService interactivityService)
        {
            if (null == interactivityService)
                return null;

            var formats = ResolveImportFormats();
            if (0 == formats.Length)
                return null;

            var filters = (from f in formats select f.FileFilter).ToArray();
            var result = interactivityService.OpenFileDialog(filters, initialDirectory, -1, null);
            if (null == result)
                return null;

            // The dialog's second item indexes the filter array, which has the same order as
            // formats, so it picks the matching factory; null is returned earlier for a missing
            // service, no formats or a cancelled dialog.
            return new Tuple<GeoFormatFactory, string>(formats[result.Item2], result.Item1);
        }
    }
}
