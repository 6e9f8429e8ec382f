/*
 * Registers the measurement zone's services, views and dialog, then sets up its navigation. A
 * single MeasurementsViewModel backs the three zone views and is handed to the digitizer factory,
 * so the list, its commands and the devices all work on one shared state. At startup the module
 * opens the hardware manager's digitizer scope, which is the only scope where the factory makes
 * digitizer view models. Navigation then places the views in the zone's regions and the settings
 * page in the general settings region.
 */
using Prism.Ioc;
using Prism.Modularity;
using Prism.Mvvm;
using Renletec.Common.Params;
using Renletec.Common.Prism;
using Renletec.Common.Prism.Modularity;
using Renletec.Common.Prism.Services;
using Renletec.Infrastructure;
using Renletec.Module.Digitizer.Resources;
using Renletec.Module.Digitizer.ViewModels;
using Renletec.Module.Digitizer.Views;
using Renletec.Services;
using Rig.Interop;

namespace Renletec.Module.Digitizer
{
    /// <summary>
    /// The measurement zone: the current client's measurements, the digitizers that take them and
    /// the digitizer's settings page.
    /// </summary>
    [Module(ModuleName = "Digitizer", OnDemand = false)]
    public class DigitizerModule : RenletecInteractiveModule
    {
        public override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            base.RegisterTypes(containerRegistry);

            // One measurement list serves the zone's views and the digitizers.
            containerRegistry.RegisterSingleton<MeasurementsViewModel>();
            containerRegistry.RegisterManySingleton<DigitizerViewModelFactory>(typeof(IDeviceViewModelFactory));
            // Registered as one singleton under both ISettingsProvider and its own type, so the
            // settings manager loads and saves the same instance that the settings page shows.
            containerRegistry.RegisterManySingleton<DigitizerSettingsViewModel>(typeof(ISettingsProvider), typeof(DigitizerSettingsViewModel));

            containerRegistry.RegisterView<MeasurementsView>();
            containerRegistry.RegisterView<MeasurementsOperationsView>();
            containerRegistry.RegisterView<MeasurementDevicesView>();
            containerRegistry.RegisterView<DigitizerCaptionView>();
            containerRegistry.RegisterDialog<MeasurementModelView>();

            ViewModelLocationProvider.Register<MeasurementsView, MeasurementsViewModel>();
            ViewModelLocationProvider.Register<MeasurementsOperationsView, MeasurementsViewModel>();
            ViewModelLocationProvider.Register<MeasurementDevicesView, MeasurementsViewModel>();
        }

        protected override void OnApplicationStartup()
        {
            base.OnApplicationStartup();
            // The digitizer pool, which the factory fills and the devices view shows.
            Container.Resolve<IHardwareManager>().RegisterScope(HardwareScopes.kRTDigitizers);
        }

        protected override void InitializeNavigation()
        {
            // The SE edition gets its own zone name; every other product uses the measurements
            // name.
            var name = AppService.ProductID == Products.Guids.TaltefenSE ? Strings.ID_ZONE_NAME_SE : Strings.ID_ZONE_MEASUREMENTS;
            var zone = NavigationService.RegisterZone(NavigationZones.Measurement, name, NavigationDisplayOrder.Measurement);

            // The workspace and its command bar show the measurement list and its operations, and
            // the extras show the devices and their caption. All three list views share the one
            // MeasurementsViewModel.
            zone[NavigationRegions.Workspace].RegisterView(new NavigationRegionView(typeof(MeasurementsView)));
            zone[NavigationRegions.WorkspaceCommandbar].RegisterView(new NavigationRegionView(typeof(MeasurementsOperationsView)));
            zone[NavigationRegions.Extras].RegisterView(new NavigationRegionView(typeof(MeasurementDevicesView)));
            zone[NavigationRegions.ExtrasInfobar].RegisterView(new NavigationRegionView(typeof(DigitizerCaptionView)));

            NavigationService.RegionManager.RegisterViewWithRegion(NavigationRegions.SettingsGeneral, typeof(DigitizerSettingsView));
        }
    }
}
