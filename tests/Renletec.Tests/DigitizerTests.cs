/*
 * Checks that the digitizer settings page stores its measurement order in the settings manager and
 * that saving announces the change through SettingsChangedEvent. The page comes from a DryIoc
 * container set up as the module sets it up, with the manager registered and a null interactivity
 * service. A separate DigitizerSettings then loads what was stored, the way the measurement list
 * reads it.
 */
using System.Collections.Generic;
using Prism.DryIoc;
using Prism.Events;
using Prism.Ioc;
using Renletec.Common.Prism.Services;
using Renletec.Module.Digitizer;
using Renletec.Module.Digitizer.ViewModels;
using Xunit;

namespace Renletec.Tests
{
    public class DigitizerTests
    {
        [Fact]
        public void SettingsPageStoresTheMeasurementOrderAndTellsTheMeasurementList()
        {
            var container = new DryIocContainerExtension();
            ContainerLocator.SetContainerExtension(container);
            var app = new HiveAppService();
            var aggregator = new EventAggregator();
            var manager = new CommonPrismTests.TestSettingsManager(app, aggregator);
            container.GetContainer().RegisterDelegate<ISettingsManager>(_ => manager);
            container.GetContainer().RegisterDelegate<IInteractivityService>(_ => null);
            // As the module registers it.
            container.RegisterManySingleton<DigitizerSettingsViewModel>(typeof(ISettingsProvider), typeof(DigitizerSettingsViewModel));
            var page = container.Resolve<DigitizerSettingsViewModel>();
            var published = new List<ISettingsManager>();
            // With PublisherThread the handler runs synchronously inside Save, and
            // keepSubscriberReferenceAlive true stops the method-group delegate from being
            // collected, so the list is filled by the time Save returns.
            aggregator.GetEvent<SettingsChangedEvent>().Subscribe(published.Add, ThreadOption.PublisherThread, true);

            // Nothing stored: the sides follow the free side.
            manager.Load();
            Assert.Equal(MeasurementOrder.Auto, page.Settings.Order);

            page.Settings.Order = MeasurementOrder.RightLeft;
            Assert.True(manager.IsDirty);
            // Save returns false here and still publishes the manager exactly once; the test pins
            // both.
            Assert.False(manager.Save());
            Assert.Equal(new ISettingsManager[] { manager }, published);

            // What the measurement list reads when it hears of the change.
            var settings = Renletec.DAL.InstanceOf<DigitizerSettings>.Create();
            settings.Load(manager);
            Assert.Equal(MeasurementOrder.RightLeft, settings.Order);
            settings.SetDefault();
            Assert.Equal(MeasurementOrder.Auto, settings.Order);
            // SetDefault puts Order back to Auto without marking the settings dirty.
            Assert.False(settings.IsDirty);
        }
    }
}
