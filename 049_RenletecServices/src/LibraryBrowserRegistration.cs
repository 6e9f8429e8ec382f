using System;
using System.Collections.Generic;
using Rig.Interop.Resources;

namespace Renletec.Services
{
    /// <summary>
    /// A browser handed to <see cref="ILibrarian.RegisterLibraryBrowser"/>, with where its
    /// libraries are found.
    /// </summary>
    public class LibraryBrowserRegistration
    {
        public ResourceBrowser Browser { get; set; }

        public IEnumerable<LibraryScanLocation> ScanLocations { get; set; } = new List<LibraryScanLocation>();

        /// <summary>File filter of the pack files in pack-file locations.</summary>
        public string PackFileFilter { get; set; }

        /// <summary>ID of the library new resources are stored in; Guid.Empty for none.</summary>
        public Guid DefaultStorageLibrary { get; set; }

        /// <summary>User settings key the library selection is kept under; empty keeps none.</summary>
        public string PersistentKey { get; set; }
    }
}
