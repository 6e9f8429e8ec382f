/*
 * Provides HiveAppService, an application service for tests. It keeps admin and user settings in
 * XML hives built in memory. Its Start method loads one module from a temporary folder into a
 * fresh DryIoc container and then runs the startup command. The tests below put a test settings
 * manager over such a service. They check which hive each folder setting lands in, the default
 * below the user's documents, and when a folder gets created.
 */
using System;
using System.IO;
using System.Xml;
using Prism.DryIoc;
using Prism.Ioc;
using Prism.Modularity;
using Renletec.Common.Params;
using Renletec.Common.Prism.Services;
using Renletec.Common.Services;
using Renletec.Common.Services.Implementation;
using Renletec.Infrastructure.Extensions;
using Xunit;

namespace Renletec.Tests
{
    /// <summary>
    /// The tests' application service: the product (the SE edition unless another is named), a
    /// temporary folder, the user and admin settings in XML hives (or the user hive a test hands
    /// in); and the program's module start: a catalog over a module folder, then the startup command.
    /// </summary>
    public sealed class HiveAppService : ApplicationService
    {
        private readonly Guid m_productID;

        public HiveAppService(Guid? productID = null, string tempFolder = null, ISettingsHive userSettings = null)
        {
            m_productID = productID ?? Products.Guids.TaltefenSE;
            TempFolder = tempFolder;
            // Each hive starts from a new, empty root element of its own document, so settings
            // never carry over from one instance to another.
            AdminSettings = new XmlSettingsHive(Root("admin"));
            UserSettings = userSettings ?? new XmlSettingsHive(Root("user"));
            UserDataFolder = Path.Combine(Path.GetTempPath(), "RenletecUser");
        }

        public override Guid ProductID => m_productID;

        /// <summary>
        /// Does nothing, so the hives given to the constructor are used exactly as they are.
        /// </summary>
        protected override void InitializeSettings()
        {
        }

        /// <summary>
        /// AppendChild returns the appended element, which becomes the node the hive reads and
        /// writes under.
        /// </summary>
        private static XmlNode Root(string name)
        {
            var doc = new XmlDocument();
            return doc.AppendChild(doc.CreateElement(name));
        }

        public static IContainerExtension Start(Type module)
        {
            // A unique folder per call holds only the module's assembly, so the directory catalog
            // finds this one module and none of the other test assemblies.
            var folder = Path.Combine(Path.GetTempPath(), "RenletecModules", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.Copy(module.Assembly.Location, Path.Combine(folder, Path.GetFileName(module.Assembly.Location)));
            var container = new DryIocContainerExtension();
            // Made the global container before any module runs, so code that looks the container
            // up finds this one.
            ContainerLocator.SetContainerExtension(container);
            var app = new HiveAppService();
            // The delegate hands out the same app on every resolve, so the test and the modules
            // share one set of hives.
            container.GetContainer().RegisterDelegate<IApplicationService>(_ => app);

            // The copied folder is needed only while the catalog is read and the modules are run,
            // and is deleted right after.
            new ModuleManager(new DirectoryModuleCatalog { ModulePath = folder }, container).Run();
            Directory.Delete(folder, true);
            // The startup command runs only after the modules are initialized, so it sees
            // everything they registered.
            app.StartupCommand.Execute(null);
            return container;
        }
    }

    public class InfrastructureTests
    {
        [Fact]
        public void WorkgroupFoldersAreSharedThroughTheAdminHiveAndTheOthersKeptPerUser()
        {
            var app = new HiveAppService();
            ISettingsManager manager = new CommonPrismTests.TestSettingsManager(app, null);
            // The workgroup folder goes into the admin hive and the export folder into the user
            // hive, as the asserts below show.
            manager.SetFolder(@"\\server\reports", AppFolder.ReportsWorkgroup);
            manager.SetFolder(@"D:\export", AppFolder.Export);

            Assert.Equal(@"\\server\reports", manager.GetFolder(AppFolder.ReportsWorkgroup));
            Assert.Equal(@"\\server\reports", app.AdminSettings.Read("Folders", "ReportsWorkgroup", ""));
            Assert.False(app.UserSettings.ValueExists("Folders", "ReportsWorkgroup"));
            // Export and DataExport reach the same setting. The value set through Export reads
            // back through DataExport and is stored under the key DataExport.
            Assert.Equal(@"D:\export", manager.GetFolder(AppFolder.DataExport));
            Assert.Equal(@"D:\export", app.UserSettings.Read("Folders", "DataExport", ""));

            // A folder never set lies below the user's documents; so it does without a manager.
            var blocks = manager.GetFolder(AppFolder.BlocksPersonal);
            Assert.StartsWith(Environment.GetFolderPath(Environment.SpecialFolder.Personal), blocks);
            Assert.EndsWith(@"Library\User Blocks", blocks);
            // A null manager gives the same default. GetFolder must be an extension method, since
            // an interface call on null would throw.
            Assert.Equal(blocks, ((ISettingsManager)null).GetFolder(AppFolder.BlocksPersonal));
        }

        [Fact]
        public void FolderIsCreatedOnFirstUseAndNullWhenItCannotBe()
        {
            var root = Path.Combine(Path.GetTempPath(), "RenletecFolders", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            ISettingsManager manager = new CommonPrismTests.TestSettingsManager(new HiveAppService(), null);
            var mill = Path.Combine(root, "exports", "mill");
            manager.SetFolder(mill, AppFolder.MillImports);
            // A plain file sits where a directory is needed, so the ExportTemp path below it can
            // never be created.
            File.WriteAllText(Path.Combine(root, "file"), "");
            manager.SetFolder(Path.Combine(root, "file", "temp"), AppFolder.ExportTemp);

            // The nested folders "exports" and "mill" do not exist yet. GetFolderEnsureLocation
            // creates both and returns the path.
            Assert.Equal(mill, manager.GetFolderEnsureLocation(AppFolder.MillImports));
            Assert.True(Directory.Exists(mill));
            // When creation fails, the result is null rather than an exception.
            Assert.Null(manager.GetFolderEnsureLocation(AppFolder.ExportTemp));
            Directory.Delete(root, true);
        }
    }
}
