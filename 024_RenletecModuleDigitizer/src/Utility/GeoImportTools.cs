/*
 * Lists the registered geometry format factories that can read files, and lets the user pick files
 * to import through one of them, returning the chosen factory together with the selected paths.
 */
using System;
using System.Linq;
using Renletec.Common.Prism.Interactivity;
using Renletec.Common.Prism.Services;
using Renletec.Module.Digitizer.Resources;
using Rig.Interop;
using GeoFormatCaps = Rig.Interop.Com.ParserCaps;

namespace Renletec.Module.Digitizer.Utility
{
    static class GeoImportTools
    {
        public static bool CanImport3D()
        {
            return GeoFormatManager.Current.Factories.Any(factory => IsImportFactory(factory));
        }

        public static Tuple<GeoFormatFactory, string[]> SelectImportFiles(this IInteractivityService service, string defaultFolder)
        {

            // Sorting by name fixes the filter order, so the filter index the dialog returns as
            // Item2 points back into this same array.
            var factoryArray = GeoFormatManager.Current.Factories.Where(factory => IsImportFactory(factory)).OrderBy(factory => factory.Name).ToArray();
            var filters = factoryArray.Select(f => f.FileFilter).ToArray();
            var selection = service.OpenMultiFileDialog(filters, defaultFolder, -1, Strings.ID_DLG_OPENIMPORT);
            return selection == null ? null : new Tuple<GeoFormatFactory, string[]>(factoryArray[selection.Item2], selection.Item1);
        }

        private static bool IsImportFactory(GeoFormatFactory factory)
        {
            // Every bit of the reader flag must be set; any other capability bits are ignored.
            return (factory.Caps & GeoFormatCaps.Reader) == GeoFormatCaps.Reader;
        }
    }
}
