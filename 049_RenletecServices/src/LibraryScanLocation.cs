using System;
using Rig.Interop.Core.Resources;

namespace Renletec.Services
{
    /// <summary>
    /// Where a browser's libraries are: a folder of pack files, one unpacked library folder, or an
    /// accessor; the last two become a library of the given ID and name.
    /// </summary>
    public class LibraryScanLocation
    {
        public string Folder { get; set; }

        /// <summary>True when <see cref="Folder"/> holds pack files, each a library.</summary>
        public bool ContainsPackFiles { get; set; }

        public IResourceAccessor ResourceAccsessor { get; set; }

        public Guid UnpackLibraryGuid { get; set; }

        public string UnpackLibraryName { get; set; }

        public bool IsFolderBased => !string.IsNullOrEmpty(Folder);

        public bool IsAccessorBased => ResourceAccsessor != null;
    }
}
