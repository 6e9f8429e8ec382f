using DryIoc;
using Prism.DryIoc;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Mvvm;
using Renletec.Common.Params;
using Renletec.Common.Prism;
using Renletec.Common.Prism.Modularity;
using Renletec.Common.Prism.Services;
using Renletec.DAL;
using Renletec.DAL.Services;
using Renletec.Infrastructure;
using Renletec.Infrastructure.Interactivity.Accessibility;
using Renletec.Infrastructure.Interactivity.Extensions;
using Renletec.MC.Common;
using Renletec.Module.MC.Client.Resources;
using Renletec.Module.MC.Client.Services;
using Renletec.Module.MC.Client.ViewModels;
using Renletec.Module.MC.Client.Views;
using Renletec.Services;
using System.Windows.Input;

namespace Renletec.Module.MC.Client
{
    /// <summary>
    /// The production center's client: the export to the center in the command bars (Taltefen
    /// from its portfolio zones, the SE edition from its measurement zone), the center as a
    /// device in the production zone, the registration and the export folder in the settings, and
    /// the client name in the required parameters of a production start.
    /// </summary>
    [Module(ModuleName = "MillCenter client")]
    public class MCClientModule : RenletecInteractiveModule
    {
        private static readonly string[] kExportZones = { "SearchZone", "ClientZone", "OrderZone", "ProductionZone" };

        public override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            base.RegisterTypes(containerRegistry);
            var container = containerRegistry.GetContainer();

            // Named, so that the production start (011 Workflow) finds every listener.
            containerRegistry.Register(typeof(IWorkflowListener), typeof(WorkflowListener), nameof(WorkflowListener));

            // The interactivity service shows a dialog by its view's type name (020 registers the
            // workflow selector's).
            containerRegistry.RegisterDialog<ExportDialog>();
            containerRegistry.RegisterDialog<ExportSEDialog>();

            // The settings manager loads and saves the pages' view models, the ones their views show.
            containerRegistry.RegisterManySingleton<RegistrationSettingsViewModel>(typeof(RegistrationSettingsViewModel), typeof(ISettingsProvider));
            containerRegistry.RegisterManySingleton<MCFolderSettingsViewModel>(typeof(MCFolderSettingsViewModel), typeof(ISettingsProvider));
            ViewModelLocationProvider.Register<FolderSettingsView, MCFolderSettingsViewModel>();

            // The view models test the writer, the editor and the data services for null before
            // an export.
            if (containerRegistry.GetProductID() == Products.Guids.TaltefenSE)
            {
                containerRegistry.RegisterView<MillCenterSEOperationsView>();
                container.Register<MillCenterSEOperationsViewModel>(Reuse.Singleton, made: Parameters.Of
                    .Type<IEntityEditor>(SharedContracts.OrderEditor, IfUnresolved.ReturnDefault)
                    .Type<IExchangeFormatWriter>(ifUnresolved: IfUnresolved.ReturnDefault));
                ViewModelLocationProvider.Register<RegistrationSettingsSEView, RegistrationSettingsViewModel>();
            }
            else
            {
                containerRegistry.RegisterView<MillCenterOperationsView>();
                containerRegistry.RegisterView<MillCenterDeviceView>();
                // One instance: the device tile exports through it.
                container.Register<MillCenterOperationsViewModel>(Reuse.Singleton, made: Parameters.Of
                    .Type<IExchangeDAService3>(ifUnresolved: IfUnresolved.ReturnDefault)
                    .Type<IWorkflowDAService2>(ifUnresolved: IfUnresolved.ReturnDefault)
                    .Type<IExchangeFormatWriter>(ifUnresolved: IfUnresolved.ReturnDefault)
                    .Type<ISearchResultProvider>(ifUnresolved: IfUnresolved.ReturnDefault));
                container.Register<MillCenterDeviceViewModel>(Reuse.Singleton);
            }
        }

        protected override void InitializeNavigation()
        {
            var regions = NavigationService.RegionManager;
            regions.RegisterViewWithRegion(NavigationRegions.SettingsFolders, typeof(FolderSettingsView));
            if (AppService.ProductID == Products.Guids.TaltefenSE)
            {
                NavigationService["MeasurementZone"]?[NavigationRegions.WorkspaceCommandbar].RegisterView(new NavigationRegionView(typeof(MillCenterSEOperationsView)));
                regions.RegisterViewWithRegion(MillCenterConstants.SettingsRegion, typeof(RegistrationSettingsSEView));
                return;
            }

            // The operations' view model takes the shortcut's command when it is made.
            Container.Resolve<IKeyBindingService>().RegisterShortcut(
                new ShortcutKeyBinding(Accessibility.Shortcuts.kQuickActionMillCenter, new ShortcutZoneAwareCommand(NavigationService, kExportZones)))
                .SetGroupID("QuickAction")
                .SetGesture(new KeyGesture(Key.None))
                .SetDisplayName(Strings.ID_SHORTCUT_QUICKMCEXPORT);

            var operations = new NavigationRegionView(typeof(MillCenterOperationsView));
            foreach (var zone in kExportZones)
            {
                NavigationService[zone]?[NavigationRegions.WorkspaceCommandbar].RegisterView(operations);
            }
            NavigationService["ProductionZone"]?[NavigationRegions.Tools].RegisterView(new NavigationRegionView(typeof(MillCenterDeviceView)));
            regions.RegisterViewWithRegion(MillCenterConstants.SettingsRegion, typeof(RegistrationSettingsView));
        }
    }
}
