/*
 * Holds the navigation URI of the shell's settings-folders region as a shared constant.
 */
namespace Rig.Module.VSpike.UI
{
    internal static class RenletecIntegration
    {
        public const string NavRegionSettingsFolders = "renletec://shell/settings/folders";
    }
}
