/*
 * Exercises the resource-library layer through a preset browser whose resources are two-line text
 * notes. It covers the loader scanning folders and zip files, filtering and removing libraries,
 * saving to a writable storage library, unique file names, catalogue validation and identity
 * clashes, zip packages round-tripped through a stream, and the COM accessor adaptor. Each test
 * instance has its own temporary root and browser, and Dispose releases the browser before
 * deleting the root. Files are laid out with Folder, catalogues come from Catalogue, and note
 * bodies come from NoteText.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Renletec.Common.Xml;
using Rig.Interop;
using Rig.Interop.Core.Resources;
using Rig.Interop.Resources;
using Rig.Interop.Resources.ResourceDS;
using Xunit;

namespace Renletec.Tests
{
    public class RigInteropResourcesTests : IDisposable
    {
        /// <summary>
        /// The preset browser with its presets (whose previews need WPF) replaced by plain notes:
        /// a file holding the resource ID and name on two lines.
        /// </summary>
        private sealed class NoteBrowser : ModelPresetLibraryBrowser
        {
            /// <summary>
            /// Called for each resource file the loader finds; it parses that file as a Note.
            /// </summary>
            protected override Resource LoadResourceImpl(IResourceLibrary library, string resourceUrl) => new Note(library, resourceUrl);

            /// <summary>
            /// Picks a free file name in the target library and writes the ID and name as the two
            /// note lines. It then registers a Note read back from that file under the library's
            /// row, so that the browser lists it.
            /// </summary>
            protected override void SaveResourceImpl(IResourceDescriptor resource, IResourceLibrary library, ResourceManagerDS.LibrariesRow libRow)
            {
                // With Derby.xpreset already present, this yields Derby(1).xpreset, which the save
                // test asserts.
                var url = library.ResourceAccessor.GetUniqueFilePath(resource.ComposeResourceFileName(), ResourceExtension);
                library.ResourceAccessor.WriteResource(url, new MemoryStream(Encoding.UTF8.GetBytes(resource.ResourceID + "\n" + resource.ResourceName)));
                RegisterResource(new Note(library, url), libRow);
            }
        }

        private sealed class Note : TaggedResource
        {
            public Note(IResourceLibrary library, string url) : base(library, url)
            {
                using (var reader = new StreamReader(library.ResourceAccessor.OpenResourceForReading(url)))
                {
                    // The first line must be a GUID or Guid.Parse throws FormatException; the
                    // second line, if missing, leaves the name null.
                    m_resourceUid = Guid.Parse(reader.ReadLine());
                    m_resourceName = reader.ReadLine();
                }
            }
        }

        private readonly string m_root = Path.Combine(Path.GetTempPath(), "RenletecResources", Guid.NewGuid().ToString("N"));
        private readonly NoteBrowser m_browser = new NoteBrowser();

        public RigInteropResourcesTests()
        {
            // The schemas ship to the output's Schema folder, where the program's start points the
            // process-wide resolver.
            Directory.CreateDirectory(m_root);
            XsdPathResolver.Create(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schema"));
        }

        public void Dispose()
        {
            // The browser is disposed first, then the whole root with every library folder the
            // test wrote.
            m_browser.Dispose();
            Directory.Delete(m_root, true);
        }

        /// <summary>
        /// Builds a library.xml in the model-preset namespace. The extra elements follow
        /// LibraryName; they are used for Hidden and for an element the schema does not allow.
        /// </summary>
        private static string Catalogue(Guid id, string name, string extra = "")
            => "<Library xmlns='" + XmlConstants.kXmlModelPresetLibraryUri + "'><LibraryID>" + id.ToString("B") + "</LibraryID>"
               + "<LibraryName>" + name + "</LibraryName>" + extra + "</Library>";

        /// <summary>
        /// Takes files as name/content pairs, so ("a.xpreset", text) writes one file; an odd count
        /// of strings throws IndexOutOfRangeException at files[i + 1]. A name may contain
        /// subfolders, which are created first.
        /// </summary>
        private string Folder(string path, params string[] files)
        {
            var folder = Path.Combine(m_root, path);
            Directory.CreateDirectory(folder);
            for (int i = 0; i < files.Length; i += 2)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, files[i])));
                File.WriteAllText(Path.Combine(folder, files[i]), files[i + 1]);
            }
            return folder;
        }

        /// <summary>
        /// Matches what Note reads: a fresh GUID on the first line and the name on the second.
        /// </summary>
        private static string NoteText(string name) => Guid.NewGuid() + "\n" + name;

        private LibraryLoader Loader() => new LibraryLoader(m_browser);

        [Fact]
        public void LoaderLoadsEveryFolderLibraryOfAScanFolder()
        {
            // readme.txt lacks the .xpreset extension, and the expected three resource names show
            // that it is ignored.
            Folder("scan/lasts", "library.xml", Catalogue(Guid.NewGuid(), "Lasts"), "derby.xpreset", NoteText("Derby"), "oxford.xpreset", NoteText("Oxford"), "readme.txt", "no resource");
            Folder("scan/soles", "library.xml", Catalogue(Guid.NewGuid(), "Soles"), "sole.xpreset", NoteText("Sole"));
            var loader = Loader();

            // Every subfolder of scan is loaded as a library; the returned count is 2, one for
            // each folder, and a null pattern means no file filter.
            Assert.Equal(2, loader.LoadLibraries(Path.Combine(m_root, "scan"), ResourceLocationType.Folder, null));

            Assert.False(loader.HasErrors);
            Assert.Equal(new[] { "Lasts", "Soles" }, m_browser.Libraries.Select(l => l.LibraryName).OrderBy(n => n));
            Assert.Equal(new[] { "Derby", "Oxford", "Sole" }, m_browser.ResourceView.Select(r => r.ResourceName).OrderBy(n => n));
            // Libraries loaded without readOnly: false get read-only accessors.
            Assert.True(m_browser.Libraries.All(l => l.ResourceAccessor.IsReadOnly));
        }

        [Fact]
        public void BrowserFiltersByLibraryAndNameAndForgetsRemovedLibraries()
        {
            var lasts = Guid.NewGuid();
            var soles = Guid.NewGuid();
            var loader = Loader();
            loader.LoadLibrary(Folder("lasts", "library.xml", Catalogue(lasts, "Lasts"), "a.xpreset", NoteText("Derby"), "b.xpreset", NoteText("Oxford")), ResourceLocationType.Folder);
            loader.LoadLibrary(Folder("soles", "library.xml", Catalogue(soles, "Soles", "<Hidden>true</Hidden>"), "c.xpreset", NoteText("Derby sole")), ResourceLocationType.Folder);

            // The leading space and lower case still match both names, so the filter is expected
            // to be trimmed and compared without regard to case.
            m_browser.SearchFilter = " derby";
            Assert.Equal(new[] { "Derby", "Derby sole" }, m_browser.ResourceView.Select(r => r.ResourceName).OrderBy(n => n));
            // LibraryFilter holds the IDs of libraries to leave out, so adding soles drops "Derby
            // sole".
            m_browser.LibraryFilter.Add(soles);
            Assert.Equal("Derby", m_browser.ResourceView.Single().ResourceName);
            // Soles is both filtered and hidden here, so Lasts is the only library left in the
            // view.
            Assert.Equal("Lasts", m_browser.LibraryView.Single().LibraryName);

            m_browser.SearchFilter = null;
            // Removal reports true once; a second call with the same ID returns false, and the
            // library's resources leave the browser's list.
            Assert.True(m_browser.RemoveLibrary(lasts));
            Assert.Null(m_browser.FindLibrary(lasts));
            Assert.Empty(m_browser.Resources.Where(r => r.LibraryID == lasts));
            Assert.False(m_browser.RemoveLibrary(lasts));
        }

        [Fact]
        public void SavedResourceIsWrittenToTheStorageLibraryAndListed()
        {
            var loader = Loader();
            // readOnly: false makes this the one writable library; shared keeps the read-only
            // default.
            var writable = loader.LoadLibrary(Folder("mine", "library.xml", Catalogue(Guid.NewGuid(), "Mine"), "Derby.xpreset", NoteText("Derby")), ResourceLocationType.Folder, readOnly: false);
            var shared = loader.LoadLibrary(Folder("shared", "library.xml", Catalogue(Guid.NewGuid(), "Shared")), ResourceLocationType.Folder);
            // ResourceName naming builds the file name from "Derby", which already exists in the
            // folder.
            var derby = new ResourceDescriptor { ResourceID = Guid.NewGuid(), ResourceName = "Derby", NamingMode = ResourceNamingMode.ResourceName };

            m_browser.DefaultStorageLibrary = writable;
            m_browser.SaveResource(derby);

            // Derby.xpreset is taken by the loaded note, so the saved file counts up to
            // Derby(1).xpreset.
            Assert.True(File.Exists(Path.Combine(m_root, "mine", "Derby(1).xpreset")));
            // ResourceUrl is the file name relative to the library folder.
            Assert.Equal("Derby(1).xpreset", m_browser.FindResource(writable.LibraryID, derby.ResourceID).ResourceUrl);
            // Saving to a read-only library, and making one the default storage, both throw
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => m_browser.SaveResource(derby, shared));
            Assert.Throws<InvalidOperationException>(() => m_browser.DefaultStorageLibrary = shared);
            // Deleting by ID removes the file as well as the listing.
            Assert.True(m_browser.DeleteResource(derby.ResourceID));
            Assert.False(File.Exists(Path.Combine(m_root, "mine", "Derby(1).xpreset")));
        }

        [Fact]
        public void UniqueNameOfADottedFileNameCountsUp()
        {
            // The second argument false makes the accessor writable, the same as readOnly: false
            // above.
            var accessor = new DirectoryResourceAccessor(Folder("dotted", "Derby.xpreset", "taken"), false);
            // Runs on a task with a 5 s wait so that a name search which never ends fails the test
            // instead of hanging it. For example, "Derby.v2" with ".xpreset" first tries
            // Derby.xpreset, which is taken, and then returns Derby(1).xpreset.
            var search = System.Threading.Tasks.Task.Run(() => accessor.GetUniqueFilePath("Derby.v2", ".xpreset"));

            Assert.True(search.Wait(5000));
            Assert.Equal("Derby(1).xpreset", search.Result);
        }

        [Fact]
        public void LoaderLoadsLibrariesPackedInZipFiles()
        {
            var scan = Folder("packs");
            using (var file = File.Create(Path.Combine(scan, "lasts.zip")))
            using (var pack = new ZipResourceAccessor(file, leaveOpen: false))
            {
                pack.WriteResource("library.xml", new MemoryStream(Encoding.UTF8.GetBytes(Catalogue(Guid.NewGuid(), "Packed lasts"))));
                // Entry names inside the package use backslashes, and a note in a subfolder is
                // still found.
                pack.WriteResource("sub\\derby.xpreset", new MemoryStream(Encoding.UTF8.GetBytes(NoteText("Derby"))));
            }
            // The scan records broken.zip as an InvalidDataException in Errors, keeps going, and
            // counts only the good package.
            File.WriteAllText(Path.Combine(scan, "broken.zip"), "not a zip");

            var loader = Loader();
            // EmbeddedInStream loads each file that matches the *.zip pattern as a package.
            Assert.Equal(1, loader.LoadLibraries(scan, ResourceLocationType.EmbeddedInStream, "*.zip"));

            Assert.IsType<InvalidDataException>(loader.Errors.Single());
            var library = m_browser.Libraries.Single();
            Assert.Equal("Packed lasts", library.LibraryName);
            Assert.Equal("Derby", m_browser.ResourceView.Single().ResourceName);
            Assert.True(library.ResourceAccessor.IsReadOnly);
        }

        [Fact]
        public void LibraryWithoutCatalogueTakesTheIdentityTheLoaderResolves()
        {
            var path = Folder("plain", "a.xpreset", NoteText("Derby"));
            var loader = Loader();
            // With no library.xml the load returns null and records
            // InvalidLibraryIdentityException in Errors instead of throwing.
            Assert.Null(loader.LoadLibrary(path, ResourceLocationType.Folder));
            Assert.IsType<InvalidLibraryIdentityException>(loader.Errors.Single());

            var id = Guid.NewGuid();
            // The handler fills in the missing ID and name on the descriptor, so the second load
            // succeeds under that identity.
            loader.ResolveLibraryIdentity += (s, e) => { e.Descriptor.LibraryID = id; e.Descriptor.LibraryName = "Plain"; };

            Assert.Equal("Plain", loader.LoadLibrary(path, ResourceLocationType.Folder).LibraryName);
            Assert.Equal(id, m_browser.ResourceView.Single().LibraryID);
        }

        [Fact]
        public void CatalogueOutsideTheSchemaOrATakenIdentityIsRejected()
        {
            var id = Guid.NewGuid();
            var loader = Loader();
            // Owner is not allowed by the schema; IsAssignableFrom also accepts a derived
            // validation exception type.
            Assert.Null(loader.LoadLibrary(Folder("odd", "library.xml", Catalogue(Guid.NewGuid(), "Odd", "<Owner>me</Owner>")), ResourceLocationType.Folder));
            Assert.IsAssignableFrom<System.Xml.Schema.XmlSchemaException>(loader.Errors.Single());

            loader.LoadLibrary(Folder("one", "library.xml", Catalogue(id, "One")), ResourceLocationType.Folder);
            Assert.Null(loader.LoadLibrary(Folder("two", "library.xml", Catalogue(id, "Two")), ResourceLocationType.Folder));
            // Errors.Single() passes even after the earlier schema error, so Errors holds only the
            // latest load's errors.
            Assert.IsType<LibraryAlreadyExistsException>(loader.Errors.Single());
            // The first library keeps the ID, and the clashing one is not added.
            Assert.Equal("One", m_browser.Libraries.Single().LibraryName);
        }

        [Fact]
        public void ZipPackageWrittenToAStreamIsReadBackFromIt()
        {
            var package = new MemoryStream();
            using (var writer = new ZipResourceAccessor(package, leaveOpen: false))
            {
                writer.WriteResource("left\\model.bin", new MemoryStream(new byte[] { 1, 2, 3 }));
                // Writing the same name twice replaces the entry: the package keeps one entry
                // holding {4, 5}.
                writer.WriteResource("left\\model.bin", new MemoryStream(new byte[] { 4, 5 }));
                Assert.True(writer.Modified);
            }

            package.Position = 0;
            // leaveOpen: true leaves package open after the reader is disposed, which the check
            // after the block confirms.
            using (var reader = new ZipResourceAccessor(package, leaveOpen: true))
            {
                // An accessor opened over an existing package is read-only.
                Assert.True(reader.IsReadOnly);
                Assert.Equal(new[] { "left\\model.bin" }, reader.EnumerateResources());
                var data = new MemoryStream();
                // Reading with forward slashes finds the entry stored with backslashes.
                reader.ReadResource("left/model.bin", data);
                Assert.Equal(new byte[] { 4, 5 }, data.ToArray());
                Assert.Throws<InvalidOperationException>(() => reader.WriteResource("x", new MemoryStream()));
            }
            Assert.True(package.CanRead);
        }

        [Fact]
        public void NativeSideReadsAndWritesALibraryThroughTheAdaptor()
        {
            var folder = Folder("native", "model/scan.bin", "scan");
            // The adaptor exposes the accessor through lower-case COM-style methods, and
            // StreamAdaptor hands managed streams over as COM streams.
            var library = new ComResourceAccessorAdaptor(new DirectoryResourceAccessor(folder, false));
            var target = new MemoryStream();

            Assert.True(library.containsResource("model/scan.bin"));
            library.readResource("model/scan.bin", new StreamAdaptor(target));
            // Writes the bytes into a new file, model/copy.bin, under the folder.
            library.writeResource("model/copy.bin", new StreamAdaptor(new MemoryStream(Encoding.ASCII.GetBytes("copy"))));

            Assert.Equal("scan", Encoding.ASCII.GetString(target.ToArray()));
            Assert.Equal("copy", File.ReadAllText(Path.Combine(folder, "model", "copy.bin")));
            var readOnly = new ComResourceAccessorAdaptor(new DirectoryResourceAccessor(folder, true));
            Assert.Throws<InvalidOperationException>(() => readOnly.writeResource("model/other.bin", new StreamAdaptor(new MemoryStream())));
            // A path that climbs out of the library root is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => readOnly.containsResource("../outside.bin"));
        }
    }
}
