/*
 * Keeps one registration per browser name: registering runs an initial scan of the registration's
 * locations through a single shared loader, then sets the browser's default storage library and
 * restores its saved library filter from user settings. Unregistering one browser, or removing all
 * of them, first writes the filter back under the registration's persistent key and then empties
 * the browser. Because one loader instance serves every browser, its target browser is reassigned
 * before each load call.
 */
using Renletec.Common.Prism.Services;
using Renletec.Common.Utility;
using Renletec.Services;
using Rig.Interop.Core.Resources;
using Rig.Interop.Resources;
using System;
using System.Collections.Generic;

namespace Renletec.LibraryBrowser
{
    /// <summary>
    /// Supports resource library browsing within RENLETEC applications.
    /// </summary>
    public class LibraryService : ILibrarian
    {
        private IApplicationService m_appService;
        /// <summary>
        /// Keyed by browser name; the indexer, registration and unregistration all go through this
        /// map.
        /// </summary>
        private readonly Dictionary<string, LibraryBrowserRegistration> m_browsers = new Dictionary<string, LibraryBrowserRegistration>();
        private readonly LibraryLoader m_loader = new LibraryLoader();

        /// <summary>
        /// Create a new instance.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Info Code Smell", "S1144:Unused private types or members should be removed", Justification = "Called by PRISM when used as a service")]
        public LibraryService(IApplicationService appService)
        {
            m_appService = appService;
        }

        /// <summary>
        /// Remove all library browsers.
        /// </summary>
        public void RemoveAllBrowsers()
        {
            // Each filter is saved before its libraries are removed, since the saved filter is
            // read from the browser. The map is cleared only after the loop, because removing
            // entries while enumerating would throw.
            foreach (LibraryBrowserRegistration reg in m_browsers.Values)
            {
                if (!string.IsNullOrEmpty(reg.PersistentKey))
                {
                    SaveLibraryFilter(reg.Browser, reg.PersistentKey);
                }
                reg.Browser.RemoveAllLibraries();
            }

            m_browsers.Clear();
        }

        private void LoadPackLibraries(ResourceBrowser browser, string scanFolder, string fileFilter)
        {
            if (string.IsNullOrWhiteSpace(scanFolder))
            {
                return;
            }

            // The loader is shared, so it must be pointed at this browser before each load, or
            // libraries would land in whichever browser was set last.
            m_loader.Browser = browser;
            // Pack files are archives, one library each; only archive locations list files.
            m_loader.LoadLibraries(scanFolder.AddBackslash(), ResourceLocationType.EmbeddedInStream, fileFilter, true, true);
        }

        private IResourceLibrary LoadLibrary(ResourceBrowser browser, string folder, Guid libraryID, string libraryName)
        {
            // A blank folder means no library is loaded and null is returned, which the caller
            // ignores.
            if (string.IsNullOrWhiteSpace(folder))
            {
                return null;
            }

            m_loader.Browser = browser;
            // An unpacked folder holds a single library, so its ID and name come from the scan
            // location rather than from the folder contents.
            return m_loader.LoadLibrary(folder, ResourceLocationType.UnpackedFolder, new ResourceLibraryDescriptor(libraryID, libraryName), false);
        }

        private IResourceLibrary LoadLibrary(ResourceBrowser browser, IResourceAccessor accessor, Guid libraryID, string libraryName)
        {
            if (accessor == null)
            {
                return null;
            }

            m_loader.Browser = browser;
            return m_loader.LoadLibrary(accessor, new ResourceLibraryDescriptor(libraryID, libraryName));
        }

        private void SaveLibraryFilter(ResourceBrowser browser, string rootKey)
        {
            if ((browser == null) || string.IsNullOrEmpty(rootKey))
            {
                return;
            }

            try
            {
                // The whole key is deleted first so values from an earlier, longer filter don't
                // survive. For example, after saving 2 GUIDs over an earlier list of 4, Library2
                // and Library3 would otherwise still be read back.
                m_appService.UserSettings.DeleteKey(rootKey);

                int idx = 0;
                foreach (Guid libID in browser.LibraryFilter)
                {
                    // Values are written as Library0, Library1, … in the filter's enumeration
                    // order, matching what LoadLibraryFilter reads.
                    m_appService.UserSettings.Write(rootKey, GetSequentialValueName(idx++), libID);
                }
            }
            catch (Exception)
            {
            }
        }

        private void LoadLibraryFilter(ResourceBrowser browser, string rootKey)
        {
            if ((browser == null) || string.IsNullOrEmpty(rootKey))
            {
                return;
            }

            try
            {
                int idx = 0;
                // Reading stops at the first index whose value is absent, since Guid.Empty is the
                // read default; an empty GUID stored in the filter would end the list there.
                while (true)
                {
                    string vname = GetSequentialValueName(idx++);
                    Guid libID = m_appService.UserSettings.Read(rootKey, vname, Guid.Empty);
                    if (Guid.Empty == libID)
                    {
                        break;
                    }

                    //
                    // Validate the library still exists.
                    //
                    if (browser.FindLibrary(libID) == null)
                    {
                        //
                        // The library with the found GUID is missing so we'll remove it from the collection.
                        //
                        m_appService.UserSettings.DeleteValue(rootKey, vname);
                    }
                    else
                    {
                        browser.LibraryFilter.Add(libID);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private static string GetSequentialValueName(int number)
        {
            return $"Library{number}";
        }

        #region Implementation of ILibrarian

        /// <summary>
        /// Get the named resource browser.
        /// </summary>
        public ResourceBrowser this[string browserName]
        {
            // Throws KeyNotFoundException for an unregistered name; callers can check
            // ContainsBrowser first.
            get { return m_browsers[browserName].Browser; }
        }

        /// <summary>
        /// Register a library browser.
        /// </summary>
        public void RegisterLibraryBrowser(string browserName, LibraryBrowserRegistration regInfo)
        {
            // If the name is already registered, the stored registration is used and regInfo is
            // ignored, but the scan below still runs again.
            if (!m_browsers.TryGetValue(browserName, out var reg))
            {
                m_browsers.Add(browserName, regInfo);
                reg = regInfo;
            }

            //
            // Do initial library scan.
            //
            foreach (LibraryScanLocation scanLoc in reg.ScanLocations)
            {
                // The location flags are checked in this order, so pack files take precedence over
                // folder-based and accessor-based loading.
                if (scanLoc.ContainsPackFiles)
                {
                    LoadPackLibraries(reg.Browser, scanLoc.Folder, reg.PackFileFilter);
                }
                else if (scanLoc.IsFolderBased)
                {
                    LoadLibrary(reg.Browser, scanLoc.Folder, scanLoc.UnpackLibraryGuid, scanLoc.UnpackLibraryName);
                }
                else if (scanLoc.IsAccessorBased)
                {
                    LoadLibrary(reg.Browser, scanLoc.ResourceAccsessor, scanLoc.UnpackLibraryGuid, scanLoc.UnpackLibraryName);
                }
            }

            //
            // Set the default storage library.
            //
            if (Guid.Empty != reg.DefaultStorageLibrary)
            {
                // The lookup runs after the scan, so it can find libraries loaded from this
                // registration's locations.
                IResourceLibrary srcLib = reg.Browser.FindLibrary(reg.DefaultStorageLibrary);
                reg.Browser.DefaultStorageLibrary = srcLib;
            }

            if (!string.IsNullOrEmpty(reg.PersistentKey))
            {
                // The filter must be loaded after the scan, because each saved GUID is checked
                // with FindLibrary and any GUID not yet loaded would be deleted from settings.
                LoadLibraryFilter(reg.Browser, reg.PersistentKey);
            }
        }

        /// <summary>
        /// Unregister a library browser.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Info Code Smell", "S3220:Method calls should not resolve ambiguously to overloads with \"params\"", Justification = "<Pending>")]
        public void UnregisterLibraryBrowser(string browserName)
        {
            // Unknown names are ignored rather than raising an error.
            if (!m_browsers.TryGetValue(browserName, out var reg))
            {
                return;
            }

            if (!string.IsNullOrEmpty(reg.PersistentKey))
            {
                SaveLibraryFilter(reg.Browser, reg.PersistentKey);
            }

            reg.Browser.RemoveAllLibraries();
            m_browsers.Remove(browserName);
        }

        /// <summary>
        /// Check if the browser <paramref name="browserName"/> exists.
        /// </summary>
        public bool ContainsBrowser(string browserName)
        {
            return m_browsers.ContainsKey(browserName);
        }

        #endregion
    }
}
