/*
 * Registers this module's FolderSettingsView in the SettingsFolders navigation region from the
 * interactive module base's navigation hook.
 */
using Prism.Modularity;
using Renletec.Common.Prism;
using Renletec.Infrastructure;
using Rig.Module.RSscan.UI.Views;

namespace Rig.Module.RSscan.UI
{
    /// <summary>
    /// Prism loads it at startup, not on demand.
    /// </summary>
    [Module(ModuleName = "RSscan", OnDemand = false)]
    public class RSscanModule : RenletecInteractiveModule
    {
        protected override void InitializeNavigation()
        {
            NavigationService.RegionManager.RegisterViewWithRegion(NavigationRegions.SettingsFolders, typeof(FolderSettingsView));
        }
    }
}
