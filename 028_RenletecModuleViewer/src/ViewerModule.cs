namespace Renletec.Module.Viewer
{
    using Prism.DryIoc;
    using Prism.Events;
    using Prism.Ioc;
    using Prism.Modularity;
    using Prism.Mvvm;

    using Renletec.Common.Prism;
    using Renletec.Common.Prism.Modularity;
    using Renletec.Common.Prism.Services;
    using Renletec.Infrastructure;
    using Renletec.Module.Viewer.Services;
    using Renletec.Module.Viewer.Utility;
    using Renletec.Module.Viewer.ViewModels;
    using Renletec.Module.Viewer.Views;
    using Renletec.Module.Viewer.Views.Infobar;
    using Renletec.Services;

    /// <summary>
    /// The modeller workspace: the two foot views with their toolbar and the compatibility warning.
    /// </summary>
    [Module(ModuleName = "Viewer", OnDemand = false)]
    public class ViewerModule : RenletecInteractiveModule
    {
        public override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            base.RegisterTypes(containerRegistry);

            // The main view hands its two 3D views to the one instance other modules read them from.
            containerRegistry.RegisterManySingleton<ModellerViewExtensibility>(typeof(ModellerViewExtensibility), typeof(IModellerViewExtensibility));
            // The main view, the toolbars of both sides and the warning share one view model.
            containerRegistry.RegisterManySingleton<ViewerViewModel>(typeof(ViewerViewModel), typeof(IModellerExtensibility));
            // Saved with the other settings, so the zoom the views were left at is kept.
            containerRegistry.GetContainer().RegisterDelegate<ISettingsProvider>(_ => SettingsHelper.Settings);

            containerRegistry.RegisterView<ModelMainView>();
            containerRegistry.RegisterView<ModelSEMainView>();
            containerRegistry.RegisterView<CompatWarningView>();
            ViewModelLocationProvider.Register<ModelMainView, ViewerViewModel>();
            ViewModelLocationProvider.Register<ModelSEMainView, ViewerViewModel>();
            ViewModelLocationProvider.Register<CompatWarningView, ViewerViewModel>();
        }

        protected override void InitializeApplication()
        {
            // The views read the settings when they activate, so they are loaded before any view is made.
            SettingsHelper.Initialize(Container.Resolve<IEventAggregator>(), Container.Resolve<ISettingsManager>());

            base.InitializeApplication();
        }

        protected override void InitializeNavigation()
        {
            var zone = NavigationService[NavigationZones.Modeller];
            // The SE edition's main view switches the ergonomic overlay and layers with the zone.
            var mainView = Renletec.Common.Params.Products.Guids.TaltefenSE == AppService.ProductID ? typeof(ModelSEMainView) : typeof(ModelMainView);
            zone[NavigationRegions.Workspace].RegisterView(new NavigationRegionView(mainView));
            zone[NavigationRegions.WorkspaceInfobar].RegisterView(new NavigationRegionView(typeof(CompatWarningView)));

            // Each foot view holds a toolbar region of this name, under its side's scoped region manager.
            NavigationService.RegionManager.RegisterViewWithRegion(NavigationRegions.ModelEditorToolbar, typeof(ViewerToolbarView));
        }

        protected override void OnApplicationShutdown()
        {
            SettingsHelper.Shutdown();

            base.OnApplicationShutdown();
        }
    }
}
