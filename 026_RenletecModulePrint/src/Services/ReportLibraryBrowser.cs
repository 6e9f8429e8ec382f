using System;
using Renletec.Common.Params;
using Renletec.Common.Prism.Services;
using Renletec.Infrastructure.Extensions;
using Renletec.Module.Print.Resources;
using Renletec.Services;
using Rig.Interop.Core.Resources;
using Rig.Interop.Resources;
using Rig.Interop.Resources.ResourceDS;

namespace Renletec.Module.Print.Services
{
    /// <summary>
    /// The browser of report templates (.rdlc), registered as <see cref="WellKnownBrowsers.ReportBrowser"/>:
    /// the personal and the workgroup report folders are a library each. Report folders are plain
    /// folders without catalogue, and templates are put there by hand, not saved through the browser.
    /// </summary>
    public class ReportLibraryBrowser : ResourceBrowser
    {
        private static readonly Guid kPersonalLibraryID = new Guid("0a4877ca-ab95-4eca-8c2e-77a53db0edc4");
        private static readonly Guid kWorkgroupLibraryID = new Guid("c26bdc61-03f4-4064-8d3b-655341797757");

        protected override string ResourceExtension => ".rdlc";

        protected override string ResourceLibraryXsdUri => null;

        protected override string ResourceLibraryXsdFileName => null;

        /// <summary>Registers a new browser over the report folders the settings name.</summary>
        public static void Register(ILibrarian librarian, ISettingsManager settingsManager)
        {
            librarian.RegisterLibraryBrowser(WellKnownBrowsers.ReportBrowser, new LibraryBrowserRegistration
            {
                Browser = new ReportLibraryBrowser(),
                ScanLocations = new[]
                {
                    new LibraryScanLocation { Folder = settingsManager.GetFolder(AppFolder.ReportsPersonal), UnpackLibraryGuid = kPersonalLibraryID, UnpackLibraryName = Strings.ID_LIBRARY_PERSONAL },
                    new LibraryScanLocation { Folder = settingsManager.GetFolder(AppFolder.ReportsWorkgroup), UnpackLibraryGuid = kWorkgroupLibraryID, UnpackLibraryName = Strings.ID_LIBRARY_WORKGROUP },
                },
            });
        }

        /// <summary>The library is the folder, named by its scan location.</summary>
        protected override IResourceLibrary ReadLibraryInfo(IResourceLibrary resourceLibrary) => resourceLibrary;

        protected override Resource LoadResourceImpl(IResourceLibrary library, string resourceUrl) => ReportResource.LoadResource(library, resourceUrl);

        protected override void SaveResourceImpl(IResourceDescriptor resource, IResourceLibrary resourceLibrary, ResourceManagerDS.LibrariesRow libRow)
        {
            throw new NotSupportedException("Report templates are read-only.");
        }
    }
}
