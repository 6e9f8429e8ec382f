/*
 * A Prism module that registers the folder settings page and the two dialogs with the container.
 * After application start-up it hands an InteropLayer to the plugin manager, and it places the
 * folder settings view in the shell's settings region.
 */
namespace Rig.Module.VSpike.UI {
    using Renletec.Common.Prism;
    using Renletec.Common.Prism.Services;
    using global::Prism.Ioc;
    using global::Prism.Modularity;
    using Rig.Interop;
    using Rig.Module.VSpike.UI.Com;
    using Rig.Module.VSpike.UI.Resources;
    using Rig.Module.VSpike.UI.ViewModels;
    using Rig.Module.VSpike.UI.Views;

    [Module(ModuleName = "VSpike", OnDemand = false)]
    public class VSpikeModule : RenletecInteractiveModule {
        public override void RegisterTypes(IContainerRegistry containerRegistry) {
            base.RegisterTypes(containerRegistry);

            // One folder page serves the view and the settings manager's load and save.
            containerRegistry.RegisterManySingleton<FolderSettingsViewModel>(typeof(ISettingsProvider), typeof(FolderSettingsViewModel));
            containerRegistry.RegisterDialog<GeoImportDialog>();
            containerRegistry.RegisterDialog<ImportParamsDialog>();
        }

        protected override void InitializeApplication() {
            base.InitializeApplication();

            // Resolving through the container supplies InteropLayer's constructor with the
            // container. This one instance is then wrapped in a SingletonClassFactory and
            // registered with PluginManager.Current.
            var layer = Container.Resolve<InteropLayer>();
            PluginManager.Current.RegisterClassFactory(new SingletonClassFactory(layer));
        }

        protected override void InitializeNavigation() {
            // The region string must match the settings shell's folders region, or the page is not
            // displayed.
            NavigationService.RegionManager.RegisterViewWithRegion("renletec://shell/settings/folders", typeof(FolderSettingsView));
        }
    }
}
