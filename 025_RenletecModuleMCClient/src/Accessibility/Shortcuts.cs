/*
 * Holds the string key of the quick action QuickAction.MCExport.
 */
namespace Renletec.Module.MC.Client.Accessibility
{
    static class Shortcuts
    {
        public const string kQuickActionMillCenter = "QuickAction.MCExport";
    }
}
