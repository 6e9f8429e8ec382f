/*
 * Tests the librarian of the library browser module. A browser registered with a pack folder and
 * an unpacked folder loads one library from each. On registration it restores its library filter
 * from the user settings and drops GUIDs no library has. On shutdown it writes the filter back, is
 * unregistered, and its libraries are emptied.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Prism.Ioc;
using Renletec.Common.Prism.Services;
using Renletec.Common.Xml;
using Renletec.LibraryBrowser;
using Renletec.Services;
using Rig.Interop.Resources;
using Xunit;

namespace Renletec.Tests
{
    public class LibraryBrowserTests
    {
        /// <summary>
        /// The settings key under which the selected libraries are stored as Library0, Library1 and
        /// so on.
        /// </summary>
        private const string kKey = @"Libraries\Presets";

        [Fact]
        public void BrowserLoadsItsPacksAndFolderLibraryAndKeepsItsSelectionAcrossStarts()
        {
            // Schema lookups for the library XML resolve under the Schema folder of the test
            // output.
            XsdPathResolver.Create(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schema"));
            var root = Path.Combine(Path.GetTempPath(), "RenletecLibrarian", Guid.NewGuid().ToString("N"));
            // The pack sits in a subfolder of the scanned folder, so scanning must reach into
            // subfolders to find it.
            var packs = Path.Combine(root, "packs", "2024");
            var mine = Path.Combine(root, "mine");
            Directory.CreateDirectory(packs);
            Directory.CreateDirectory(mine);
            Guid packed = Guid.NewGuid(), own = Guid.NewGuid(), gone = Guid.NewGuid();
            using (var file = File.Create(Path.Combine(packs, "lasts.zip")))
            using (var pack = new ZipResourceAccessor(file, leaveOpen: false))
            {
                // The pack's catalogue gives its library a braced GUID and a display name, in the
                // preset library namespace.
                var catalogue = "<Library xmlns='" + XmlConstants.kXmlModelPresetLibraryUri + "'><LibraryID>" + packed.ToString("B")
                    + "</LibraryID><LibraryName>Packed lasts</LibraryName></Library>";
                pack.WriteResource("library.xml", new MemoryStream(Encoding.UTF8.GetBytes(catalogue)));
            }
            // A file that does not match the *.zip filter must be skipped.
            File.WriteAllText(Path.Combine(packs, "readme.txt"), "no pack");

            var container = HiveAppService.Start(typeof(LibraryBrowserModule));
            var app = container.Resolve<IApplicationService>();
            // The selection saved at the last shutdown names a library that is no longer there.
            app.UserSettings.Write(kKey, "Library0", packed);
            app.UserSettings.Write(kKey, "Library1", gone);
            var librarian = container.Resolve<ILibrarian>();
            var browser = new ModelPresetLibraryBrowser();
            librarian.RegisterLibraryBrowser(WellKnownBrowsers.BlockBrowser, new LibraryBrowserRegistration
            {
                Browser = browser,
                PackFileFilter = "*.zip",
                PersistentKey = kKey,
                DefaultStorageLibrary = own,
                ScanLocations = new[]
                {
                    new LibraryScanLocation { Folder = Path.Combine(root, "packs"), ContainsPackFiles = true },
                    new LibraryScanLocation { Folder = mine, UnpackLibraryGuid = own, UnpackLibraryName = "Mine" },
                },
            });

            Assert.Same(browser, librarian[WellKnownBrowsers.BlockBrowser]);
            // One library comes from the pack and one is made for the unpacked folder under its
            // UnpackLibraryName.
            Assert.Equal(new[] { "Mine", "Packed lasts" }, browser.Libraries.Select(l => l.LibraryName).OrderBy(n => n));
            Assert.Equal(own, browser.DefaultStorageLibrary.LibraryID);
            // The unknown GUID is dropped from the filter, and its setting is removed from the
            // user hive.
            Assert.Equal(new[] { packed }, browser.LibraryFilter);
            Assert.False(app.UserSettings.ValueExists(kKey, "Library1"));
            // Asking for a browser that was never registered throws KeyNotFoundException.
            Assert.Throws<KeyNotFoundException>(() => librarian[WellKnownBrowsers.ReportBrowser]);

            browser.LibraryFilter.Add(own);
            // Shutdown saves the filter in list order: the restored pack GUID as Library0, then
            // the one just added as Library1.
            app.Shutdown();

            Assert.False(librarian.ContainsBrowser(WellKnownBrowsers.BlockBrowser));
            Assert.Empty(browser.Libraries);
            Assert.Equal(packed, app.UserSettings.Read(kKey, "Library0", Guid.Empty));
            Assert.Equal(own, app.UserSettings.Read(kKey, "Library1", Guid.Empty));
            Directory.Delete(root, true);
        }
    }
}
