/*
 * Puts the remote control settings view into the general settings region during navigation setup;
 * the module loads at startup rather than on demand.
 */
namespace Renletec.Module.RemoteControl
{
    using global::Prism.Modularity;
    using Renletec.Common.Prism;
    using Renletec.Infrastructure;
    using Renletec.Module.RemoteControl.Views;

    [Module(ModuleName = "Remote control", OnDemand = false)]
    public class RemoteControlModule : RenletecInteractiveModule
    {
        protected override void InitializeNavigation()
        {
            NavigationService.RegionManager.RegisterViewWithRegion(NavigationRegions.SettingsGeneral, typeof(RemoteControlSettingsView));
        }
    }
}
