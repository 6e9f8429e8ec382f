using System;
using System.IO;
using System.Xml;
using Prism.DryIoc;
using Prism.Ioc;
using Prism.Modularity;
using Renletec.Common.Params;
using Renletec.Common.Prism.Services;
using Renletec.Common.Services.Implementation;
using Renletec.Infrastructure.Extensions;
using Xunit;

namespace Renletec.Tests
{
    /// <summary>
    /// The application service with its user and admin settings in XML hives, and the program's
    /// module start: a catalog over a module folder, then the startup command.
    /// </summary>
    public sealed class HiveAppService : ApplicationService
    {
        public HiveAppService()
        {
            AdminSettings = new XmlSettingsHive(Root("admin"));
            UserSettings = new XmlSettingsHive(Root("user"));
            UserDataFolder = Path.Combine(Path.GetTempPath(), "RenletecUser");
        }

        public override Guid ProductID => Products.Guids.TaltefenSE;

        protected override void InitializeSettings()
        {
        }

        private static XmlNode Root(string name)
        {
            var doc = new XmlDocument();
            return doc.AppendChild(doc.CreateElement(name));
        }

        public static IContainerExtension Start(Type module)
        {
            var folder = Path.Combine(Path.GetTempPath(), "RenletecModules", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.Copy(module.Assembly.Location, Path.Combine(folder, Path.GetFileName(module.Assembly.Location)));
            var container = new DryIocContainerExtension();
            ContainerLocator.SetContainerExtension(container);
            container.RegisterSingleton<IApplicationService, HiveAppService>();

            new ModuleManager(new DirectoryModuleCatalog { ModulePath = folder }, container).Run();
            Directory.Delete(folder, true);
            container.Resolve<IApplicationService>().StartupCommand.Execute(null);
            return container;
        }
    }

    public class InfrastructureTests
    {
        internal sealed class Manager : SettingsManager
        {
            public Manager(IApplicationService appService) : base(appService, null)
            {
            }
        }

        [Fact]
        public void WorkgroupFoldersAreSharedThroughTheAdminHiveAndTheOthersKeptPerUser()
        {
            var app = new HiveAppService();
            ISettingsManager manager = new Manager(app);
            manager.SetFolder(@"\\server\reports", AppFolder.ReportsWorkgroup);
            manager.SetFolder(@"D:\export", AppFolder.Export);

            Assert.Equal(@"\\server\reports", manager.GetFolder(AppFolder.ReportsWorkgroup));
            Assert.Equal(@"\\server\reports", app.AdminSettings.Read("Folders", "ReportsWorkgroup", ""));
            Assert.False(app.UserSettings.ValueExists("Folders", "ReportsWorkgroup"));
            Assert.Equal(@"D:\export", manager.GetFolder(AppFolder.DataExport));
            Assert.Equal(@"D:\export", app.UserSettings.Read("Folders", "DataExport", ""));

            // A folder never set lies below the user's documents; so it does without a manager.
            var blocks = manager.GetFolder(AppFolder.BlocksPersonal);
            Assert.StartsWith(Environment.GetFolderPath(Environment.SpecialFolder.Personal), blocks);
            Assert.EndsWith(@"Library\User Blocks", blocks);
            Assert.Equal(blocks, ((ISettingsManager)null).GetFolder(AppFolder.BlocksPersonal));
        }

        [Fact]
        public void FolderIsCreatedOnFirstUseAndNullWhenItCannotBe()
        {
            var root = Path.Combine(Path.GetTempPath(), "RenletecFolders", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            ISettingsManager manager = new Manager(new HiveAppService());
            var mill = Path.Combine(root, "exports", "mill");
            manager.SetFolder(mill, AppFolder.MillImports);
            File.WriteAllText(Path.Combine(root, "file"), "");
            manager.SetFolder(Path.Combine(root, "file", "temp"), AppFolder.ExportTemp);

            Assert.Equal(mill, manager.GetFolderEnsureLocation(AppFolder.MillImports));
            Assert.True(Directory.Exists(mill));
            Assert.Null(manager.GetFolderEnsureLocation(AppFolder.ExportTemp));
            Directory.Delete(root, true);
        }
    }
}
