/*
 * Tests three engine-facing pieces: loading a colour library from a temporary folder into a
 * colour-table browser, a model disposed before the model manager starts, and the interaction
 * helpers on RigObject for nodes with and without the interactivity interface. The constructor
 * creates a fresh folder and points the process-wide XSD resolver at the output's Schema folder so
 * the library files can be validated. Dispose deletes the folder and everything the test wrote
 * into it.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Renletec.Common.Xml;
using Rig.Interop;
using Rig.Interop.Com;
using Rig.Interop.Core;
using Rig.Interop.Core.Resources;
using Rig.Interop.Resources;
using Rig.Interop.Wpf;
using Xunit;

namespace Renletec.Tests
{
    public class RigInteropEngineTests : IDisposable
    {
        /// <summary>Stand-in for an engine node that offers interaction (a gripper).</summary>
        private sealed class InteractiveNode : IObject, IVisualNodeInteractivity
        {
            public string LastAction;
            /// <summary>
            /// Unmanaged UTF-16 string handed out by getSchema; the interaction test frees it and
            /// sets it to zero to check the null case.
            /// </summary>
            public IntPtr Schema = Marshal.StringToHGlobalUni("gripper");
            public Guid GetObjectID() => Guid.Empty;
            public IntPtr getSchema() => Schema;
            public IPropertyManager getPropertyManager() => null;
            public void executeAction(string action) => LastAction = action;
        }

        private sealed class PlainNode : IObject
        {
            public Guid GetObjectID() => Guid.Empty;
        }

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own uniquely named
        /// folder under the temp path.
        /// </summary>
        private readonly string m_root = Path.Combine(Path.GetTempPath(), "RenletecColors", Guid.NewGuid().ToString("N"));

        public RigInteropEngineTests()
        {
            Directory.CreateDirectory(m_root);
            XsdPathResolver.Create(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schema"));
        }

        public void Dispose() => Directory.Delete(m_root, true);

        /// <summary>
        /// Wraps the given elements in a ColorTable root in the colour-table namespace.
        /// </summary>
        private static string ColorTable(string body)
            => "<ColorTable xmlns='" + XmlConstants.kXmlColorTableUri + "'>" + body + "</ColorTable>";

        [Fact]
        public void ColorLibraryListsTheValidColorTables()
        {
            var libraryId = Guid.NewGuid();
            var tableId = Guid.NewGuid();
            // The "B" format writes the library GUID in braces.
            File.WriteAllText(Path.Combine(m_root, "library.xml"), "<Library xmlns='" + XmlConstants.kXmlColorLibraryUri + "'><LibraryID>"
                + libraryId.ToString("B") + "</LibraryID><LibraryName>Colours</LibraryName></Library>");
            // The only fully described table, with an ID, a default name, a culture-specific name,
            // a version and a description; it is the one the assertions below expect to be listed.
            File.WriteAllText(Path.Combine(m_root, "day.xcolor"), ColorTable("<ColorTableID>" + tableId + "</ColorTableID><ColorTableName>Day</ColorTableName>"
                + "<ColorTableName culture='de-DE'>Tag</ColorTableName><Version>3</Version><Description>Bright</Description>"));
            // Without a description, and another document kind with a colour table's fields: both are left out.
            File.WriteAllText(Path.Combine(m_root, "night.xcolor"), ColorTable("<ColorTableID>" + Guid.NewGuid() + "</ColorTableID><ColorTableName>Night</ColorTableName>"));
            File.WriteAllText(Path.Combine(m_root, "other.xcolor"), "<Library xmlns='" + XmlConstants.kXmlColorTableUri + "'><ColorTableID>"
                + Guid.NewGuid() + "</ColorTableID><ColorTableName>Other</ColorTableName><Description>Other</Description></Library>");

            using (var browser = new ColorTableLibraryBrowser())
            {
                // Reads library.xml for the library identity and the .xcolor files as its
                // resources.
                new LibraryLoader(browser).LoadLibrary(m_root, ResourceLocationType.Folder);

                Assert.Equal("Colours", browser.FindLibrary(libraryId).LibraryName);
                // Single() asserts that exactly one of the three .xcolor files became a resource.
                var table = (ColorTableResource)browser.Resources.Single();
                Assert.Equal(tableId, table.ResourceID);
                Assert.Equal("Day", table.ResourceName);
                Assert.Equal(3, table.ResourceVersion);
                Assert.Equal("Bright", table.Description);
            }
        }

        [Fact]
        public void AModelDisposedBeforeTheEngineStartsIsNotMadeWhenItStarts()
        {
            // Disposes any manager left over from another test so that CreateInstance below starts
            // a new one.
            ModelManager.Current?.Dispose();
            var model = new DigiModel();
            model.Dispose();
            try
            {
                ModelManager.CreateInstance();
                // The model was disposed before the manager existed, so it is expected not to be
                // bound when the manager starts.
                Assert.False(model.IsBound);
            }
            finally
            {
                ModelManager.Current?.Dispose();
            }
        }

        [Fact]
        public void InteractionHelpersReachOnlyInteractiveNodes()
        {
            var node = new InteractiveNode();
            var gripper = new RigObject(node);
            var plain = new RigObject(new PlainNode());

            Assert.True(gripper.IsInteractiveExtensionSupported());
            Assert.Equal("gripper", gripper.GetInteractionSchema());
            gripper.ExecuteInteractiveAction("reset");
            Assert.Equal("reset", node.LastAction);

            // Frees the schema string and zeroes the pointer; the helper then has to return null
            // instead of reading a string.
            Marshal.FreeHGlobal(node.Schema);
            node.Schema = IntPtr.Zero;
            Assert.Null(gripper.GetInteractionSchema());

            // PlainNode lacks the interactivity interface, so the support check answers false and
            // each getter returns null.
            Assert.False(plain.IsInteractiveExtensionSupported());
            Assert.Null(plain.GetInteractionSchema());
            Assert.Null(plain.GetInteractionProperties());
            // Calling these helpers on a null RigObject works only because they are extension
            // methods. The support check answers false, while the schema getter throws
            // ArgumentNullException.
            Assert.False(((RigObject)null).IsInteractiveExtensionSupported());
            Assert.Throws<ArgumentNullException>(() => ((RigObject)null).GetInteractionSchema());
        }
    }
}
