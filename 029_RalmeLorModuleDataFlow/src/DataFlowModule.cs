using DryIoc;
using Prism.DryIoc;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Mvvm;
using Renletec.Common.Params;
using Renletec.Common.Prism;
using Renletec.Common.Prism.Modularity;
using Renletec.Common.Prism.Services;
using Renletec.DAL.Services;
using Renletec.Infrastructure;
using Renletec.Services;
using RalmeLor.Module.DataFlow.ViewModels;
using RalmeLor.Module.DataFlow.ViewModels.Settings;
using RalmeLor.Module.DataFlow.Views;
using RalmeLor.Module.DataFlow.Views.Settings;

namespace RalmeLor.Module.DataFlow {
    /// <summary>
    /// The SE edition's data file and order operations in the measurement zone: the file view
    /// model is the client editor, the order operations the order editor, and the data flow's
    /// settings pages join the settings.
    /// </summary>
    [Module(ModuleName = "Data flow", OnDemand = false)]
    public class DataFlowModule : RenletecInteractiveModule {
        public override void RegisterTypes(IContainerRegistry containerRegistry) {
            base.RegisterTypes(containerRegistry);
            // The data file lives in the single-file store, which only the SE edition has.
            if (containerRegistry.GetProductID() != Products.Guids.TaltefenSE) {
                return;
            }

            var container = containerRegistry.GetContainer();
            // The format modules add readers of their own; the file is read and written in the
            // native format, and the shortcuts are taken only when there is a key binding service.
            container.Register<DataFlowViewModel>(Reuse.Singleton, made: Parameters.Of
                .Type<IExchangeFormatReader>(serviceKey: SharedContracts.NativeDXFormatUri)
                .Type<IKeyBindingService>(ifUnresolved: IfUnresolved.ReturnDefault));
            container.Register<OrderOperationsViewModel>(Reuse.Singleton);
            container.RegisterDelegate(typeof(IEntityEditor), r => r.Resolve(typeof(DataFlowViewModel)), serviceKey: SharedContracts.ClientEditor);
            container.RegisterDelegate(typeof(IEntityEditor), r => r.Resolve(typeof(OrderOperationsViewModel)), serviceKey: SharedContracts.OrderEditor);
            containerRegistry.RegisterManySingleton<FolderSettingsViewModel>(typeof(FolderSettingsViewModel), typeof(ISettingsProvider));
            containerRegistry.RegisterManySingleton<GeneralSettingsViewModel>(typeof(GeneralSettingsViewModel), typeof(ISettingsProvider));

            containerRegistry.RegisterView<FileInfoView>();
            containerRegistry.RegisterView<SourceIDView>();
            containerRegistry.RegisterView<DataFlowOperationsView>();
            containerRegistry.RegisterView<OrderOperationsView>();
            ViewModelLocationProvider.Register<FileInfoView, DataFlowViewModel>();
            ViewModelLocationProvider.Register<SourceIDView, DataFlowViewModel>();
            ViewModelLocationProvider.Register<DataFlowOperationsView, DataFlowViewModel>();
            ViewModelLocationProvider.Register<OrderOperationsView, OrderOperationsViewModel>();
        }

        /// <summary>
        /// The file's path and station show in the measurement and modeller zones, so the file
        /// view model also hears of leaving the modeller; the commands sit in the measurement
        /// zone's command bar.
        /// </summary>
        protected override void InitializeNavigation() {
            if (AppService.ProductID != Products.Guids.TaltefenSE) {
                return;
            }

            foreach (var zone in new[] { NavigationZones.Measurement, NavigationZones.Modeller }) {
                NavigationService[zone]?[NavigationRegions.WorkspaceInfobar].RegisterView(kFileInfoView);
                NavigationService[zone]?[NavigationRegions.WorkspaceInfobar].RegisterView(kSourceIDView);
            }
            NavigationService[NavigationZones.Measurement]?[NavigationRegions.WorkspaceCommandbar].RegisterView(new NavigationRegionView(typeof(DataFlowOperationsView)));
            NavigationService[NavigationZones.Measurement]?[NavigationRegions.WorkspaceCommandbar].RegisterView(new NavigationRegionView(typeof(OrderOperationsView)));

            NavigationService.RegionManager.RegisterViewWithRegion(NavigationRegions.SettingsGeneral, typeof(GeneralSettingsView));
            NavigationService.RegionManager.RegisterViewWithRegion(NavigationRegions.SettingsFolders, typeof(FolderSettingsView));
        }

        private static readonly NavigationRegionView kFileInfoView = new NavigationRegionView(typeof(FileInfoView));
        private static readonly NavigationRegionView kSourceIDView = new NavigationRegionView(typeof(SourceIDView));
    }
}
