namespace Renletec.Module.Viewer
{
    using System;

    using Prism.DryIoc;
    using Prism.Events;
    using Prism.Ioc;
    using Prism.Modularity;
    using Prism.Mvvm;

    using Renletec.Common.Params;
    using Renletec.Common.Prism;
    using Renletec.Common.Prism.Modularity;
    using Renletec.Common.Prism.Services;
    using Renletec.Infrastructure;
    using Renletec.Infrastructure.Extensions;
    using Renletec.Module.Viewer.Resources;
    using Renletec.Module.Viewer.Services;
    using Renletec.Module.Viewer.Utility;
    using Renletec.Module.Viewer.ViewModels;
    using Renletec.Module.Viewer.Views;
    using Renletec.Module.Viewer.Views.Infobar;
    using Renletec.Services;

    using Rig.Interop.Resources;

    /// <summary>
    /// The modeller workspace: the two foot views with their toolbar and the compatibility warning.
    /// </summary>
    [Module(ModuleName = "Viewer", OnDemand = false)]
    public class ViewerModule : RenletecInteractiveModule
    {
        public override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            base.RegisterTypes(containerRegistry);

            // The main view hands its two 3D views to this one instance.
            containerRegistry.RegisterSingleton<ModellerViewExtensibility>();
            // The main view, the toolbars of both sides and the warning share one view model.
            containerRegistry.RegisterSingleton<ViewerViewModel>();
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

        /// <summary>
        /// The foot views name a milling block's library through the block browser, which joins the
        /// librarian once all modules are in.
        /// </summary>
        protected override void OnApplicationStartup()
        {
            var librarian = Container.TryResolve<ILibrarian>();
            if (librarian != null)
            {
                RegisterBlockBrowser(librarian, AppService, Container.TryResolve<ISettingsManager>());
            }
        }

        /// <summary>
        /// The application's, the workgroup's and the user's block folders are a library each; a
        /// folder with a catalogue takes the identity the catalogue gives.
        /// </summary>
        internal static void RegisterBlockBrowser(ILibrarian librarian, IApplicationService appService, ISettingsManager settingsManager)
        {
            librarian.RegisterLibraryBrowser(WellKnownBrowsers.BlockBrowser, new LibraryBrowserRegistration
            {
                Browser = new MillBlockLibraryBrowser(),
                ScanLocations = new[]
                {
                    new LibraryScanLocation { Folder = appService.GetSpecialAppFolder(SpecialAppFolder.AppBlockLibrary), UnpackLibraryGuid = kApplicationLibraryID, UnpackLibraryName = Strings.ID_LIBRARY_APPLICATION },
                    new LibraryScanLocation { Folder = settingsManager.GetFolder(AppFolder.BlocksWorkgroup), UnpackLibraryGuid = kWorkgroupLibraryID, UnpackLibraryName = Strings.ID_LIBRARY_WORKGROUP },
                    new LibraryScanLocation { Folder = settingsManager.GetFolder(AppFolder.BlocksPersonal), UnpackLibraryGuid = kPersonalLibraryID, UnpackLibraryName = Strings.ID_LIBRARY_PERSONAL },
                },
            });
        }

        protected override void OnApplicationShutdown()
        {
            SettingsHelper.Shutdown();

            base.OnApplicationShutdown();
        }

        internal static readonly Guid kApplicationLibraryID = new Guid("5d0f3b0e-7c61-4f0a-9a52-2f4e1c8b6a31");
        internal static readonly Guid kWorkgroupLibraryID = new Guid("b8e2a4c7-1d93-4e56-8f0b-6c3a9e7d2f14");
        internal static readonly Guid kPersonalLibraryID = new Guid("e41c7a92-58b3-4d0e-a6f1-0b9d3c5e8a27");
    }
}
