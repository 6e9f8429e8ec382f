/*
 * Registers FolderSettingsView in the SettingsFolders navigation region from the interactive
 * module base's navigation hook.
 */
using Prism.Modularity;
using Renletec.Common.Prism;
using Renletec.Infrastructure;
using Rig.Module.PedCAD.UI.Views;

namespace Rig.Module.PedCAD.UI;

/// <summary>
/// Loaded at startup, not on demand.
/// </summary>
[Module(ModuleName = "PedCAD", OnDemand = false)]
public class PedCADModule : RenletecInteractiveModule
{
    protected override void InitializeNavigation()
    {
        NavigationService.RegionManager.RegisterViewWithRegion(NavigationRegions.SettingsFolders, typeof(FolderSettingsView));
    }
}
