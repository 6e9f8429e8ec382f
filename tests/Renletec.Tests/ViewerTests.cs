using Prism.DryIoc;
using Prism.Events;
using Prism.Ioc;
using Renletec.Common.Prism.Services;
using Renletec.Module.Viewer.Utility;
using Xunit;

namespace Renletec.Tests
{
    // The views, the view model and the module class are WPF types; the viewer settings are not.
    public class ViewerTests
    {
        [Fact]
        public void ViewerSettingsFollowTheUserSettingsUntilShutdown()
        {
            var app = new HiveAppService();
            var aggregator = new EventAggregator();
            var manager = new CommonPrismTests.TestSettingsManager(app, aggregator);
            app.UserSettings.Write("Viewer", "ZoomFactor", 0.5f);

            SettingsHelper.Initialize(aggregator, manager);
            try
            {
                Assert.Equal(0.5f, SettingsHelper.Settings.ZoomFactor);

                app.UserSettings.Write("Viewer", "ZoomFactor", 0.3f);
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
                Assert.Equal(1.0f, SettingsHelper.Settings.ZoomFactor);

                SettingsHelper.Settings.ZoomFactor = 0.4f;
                manager.Save();

                Assert.Equal(0.4f, app.UserSettings.Read("Viewer", "ZoomFactor", 0f));
                Assert.Equal(0.4f, SettingsHelper.Settings.ZoomFactor);
                Assert.False(SettingsHelper.Settings.IsDirty);
            }
            finally
            {
                SettingsHelper.Shutdown();
            }
        }
    }
}
