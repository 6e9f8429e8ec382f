/*
 * Puts the Kobra folder settings view into the folders settings region during navigation setup;
 * the module loads at startup rather than on demand.
 */
namespace Rig.Module.Kobra.UI
{
    using global::Prism.Modularity;
    using Renletec.Common.Prism;
    using Renletec.Infrastructure;
    using Rig.Module.Kobra.UI.Views;

    [Module(ModuleName = "Kobra", OnDemand = false)]
    public class KobraModule : RenletecInteractiveModule
    {
        protected override void InitializeNavigation()
        {
            NavigationService.RegionManager.RegisterViewWithRegion(NavigationRegions.SettingsFolders, typeof(FolderSettingsView));
        }
    }
}
