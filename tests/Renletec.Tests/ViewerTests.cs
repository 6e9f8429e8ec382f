/*
 * Tests for the viewer's static SettingsHelper and for the block browser the viewer module
 * registers. SettingsHelper is initialized with an event aggregator and a settings manager; it
 * rereads its settings when a SettingsChangedEvent is published and stops doing so after Shutdown.
 * Each test calls Shutdown in a finally block so that a failed assert still ends the subscription.
 * The block browser test builds a temporary folder tree, points the app and the manager at it, and
 * checks the three libraries by their IDs.
 */
using System;
using System.IO;
using Prism.DryIoc;
using Prism.Events;
using Prism.Ioc;
using Renletec.Common.Params;
using Renletec.Common.Prism.Services;
using Renletec.Infrastructure.Extensions;
using Renletec.LibraryBrowser;
using Renletec.Module.Viewer;
using Renletec.Module.Viewer.Utility;
using Renletec.Services;
using Xunit;

namespace Renletec.Tests
{
    // The views and the view model are WPF types (and so the module's registration of them); the
    // viewer settings and the block browser are not.
    public class ViewerTests
    {
        [Fact]
        public void ViewerSettingsFollowTheUserSettingsUntilShutdown()
        {
            var app = new HiveAppService();
            var aggregator = new EventAggregator();
            var manager = new CommonPrismTests.TestSettingsManager(app, aggregator);
            // Written before Initialize, so the first read below comes from this stored value.
            app.UserSettings.Write("Viewer", "ZoomFactor", 0.5f);

            SettingsHelper.Initialize(aggregator, manager);
            try
            {
                Assert.Equal(0.5f, SettingsHelper.Settings.ZoomFactor);

                app.UserSettings.Write("Viewer", "ZoomFactor", 0.3f);
                // Publishing the event with the manager is what makes SettingsHelper reread; the
                // write on its own is not relied on.
                aggregator.GetEvent<SettingsChangedEvent>().Publish(manager);
                Assert.Equal(0.3f, SettingsHelper.Settings.ZoomFactor);
            }
            finally
            {
                SettingsHelper.Shutdown();
            }

            // Shut down, the settings no longer follow a change; a second shutdown does nothing.
            app.UserSettings.Write("Viewer", "ZoomFactor", 0.8f);
            aggregator.GetEvent<SettingsChangedEvent>().Publish(manager);
            // Settings stays readable after shutdown and keeps its last value, 0.3, because the
            // 0.8 write was published after the unsubscribe.
            SettingsHelper.Shutdown();
            Assert.Equal(0.3f, SettingsHelper.Settings.ZoomFactor);
        }

        [Fact]
        public void ZoomOfTheViewsIsKeptWhenTheSettingsAreSaved()
        {
            var container = new DryIocContainerExtension();
            ContainerLocator.SetContainerExtension(container);
            // Registered as ViewerModule.RegisterTypes does.
            container.GetContainer().RegisterDelegate<ISettingsProvider>(_ => SettingsHelper.Settings);
            var app = new HiveAppService();
            var aggregator = new EventAggregator();
            var manager = new CommonPrismTests.TestSettingsManager(app, aggregator);
            SettingsHelper.Initialize(aggregator, manager);
            try
            {
                // 1.0 is the zoom when no value is stored.
                Assert.Equal(1.0f, SettingsHelper.Settings.ZoomFactor);

                SettingsHelper.Settings.ZoomFactor = 0.4f;
                manager.Save();

                Assert.Equal(0.4f, app.UserSettings.Read("Viewer", "ZoomFactor", 0f));
                Assert.Equal(0.4f, SettingsHelper.Settings.ZoomFactor);
                // Saving writes 0.4 to Viewer/ZoomFactor, keeps it in memory and clears the dirty
                // flag.
                Assert.False(SettingsHelper.Settings.IsDirty);
            }
            finally
            {
                SettingsHelper.Shutdown();
            }
        }

        [Fact]
        public void BlockBrowserHoldsTheApplicationsTheWorkgroupsAndTheUsersBlockFolders()
        {
            // A new GUID in "N" form (32 hex digits, no hyphens) gives each run its own root
            // folder.
            var root = Path.Combine(Path.GetTempPath(), "RenletecBlocks", Guid.NewGuid().ToString("N"));
            var personal = Path.Combine(root, "User Blocks");
            // Only Blocks and User Blocks are created; the workgroup folder is only configured,
            // never created.
            Directory.CreateDirectory(Path.Combine(root, "Blocks"));
            Directory.CreateDirectory(personal);
            var app = new HiveAppService();
            // Overriding the app data folder places the application blocks under the temporary
            // root.
            app.OverrideAppDataFolder(root);
            var manager = new CommonPrismTests.TestSettingsManager(app, null);
            manager.SetFolder(personal, AppFolder.BlocksPersonal);
            manager.SetFolder(Path.Combine(root, "Group Blocks"), AppFolder.BlocksWorkgroup);
            var librarian = new LibraryService(app);

            ViewerModule.RegisterBlockBrowser(librarian, app, manager);

            var browser = librarian[WellKnownBrowsers.BlockBrowser];
            Assert.Equal("Application blocks", browser.FindLibrary(ViewerModule.kApplicationLibraryID).LibraryName);
            Assert.Equal("Personal blocks", browser.FindLibrary(ViewerModule.kPersonalLibraryID).LibraryName);
            Assert.Equal("Workgroup blocks", browser.FindLibrary(ViewerModule.kWorkgroupLibraryID).LibraryName);
            // The recursive delete runs only when every assert above passed.
            Directory.Delete(root, true);
        }
    }
}
