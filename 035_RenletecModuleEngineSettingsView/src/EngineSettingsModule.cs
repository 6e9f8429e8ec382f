/*
 * Registers ViewerSettingsView in the SettingsEngine navigation region from the navigation hook of
 * the interactive module base.
 */
namespace Renletec.Module.EngineSettings
{
    using global::Prism.Modularity;
    using Renletec.Common.Prism;
    using Renletec.Infrastructure;
    using Renletec.Module.EngineSettings.Views;

    /// <summary>
    /// OnDemand = false makes Prism load this module at startup rather than on request.
    /// </summary>
    [Module(ModuleName = "Engine settings", OnDemand = false)]
    public class EngineSettingsModule : RenletecInteractiveModule
    {
        protected override void InitializeNavigation()
        {
            // Adds the engine page to the shell settings area.
            NavigationService.RegionManager.RegisterViewWithRegion(NavigationRegions.SettingsEngine, typeof(ViewerSettingsView));
        }
    }
}
