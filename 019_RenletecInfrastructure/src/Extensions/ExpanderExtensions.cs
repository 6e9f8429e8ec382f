using System.Windows.Controls;
using Prism;

namespace Renletec.Infrastructure.Extensions
{
    /// <summary>
    /// ChangeTarget copies expander state to the target; ChangeExpander copies the target's state
    /// to the expander.
    /// </summary>
    public enum ExpanderSyncMode
    {
        ChangeTarget = 0,
        ChangeExpander
    }

    /// <summary>
    /// Provides extension methods for <see cref="Expander"/>.
    /// </summary>
    public static class ExpanderExtensions
    {
        // This method synchronizes the state of an expander with the state of an object implementing IActiveAware.
        public static void SyncWithActiveAware(this Expander expander, IActiveAware target, ExpanderSyncMode mode)
        {
            // A one-shot copy in the chosen direction, with no subscription; it must be called
            // again after each change.
            if (expander == null || target == null) return;

            if (mode == ExpanderSyncMode.ChangeTarget)
                target.IsActive = expander.IsExpanded;
            else
                expander.IsExpanded = target.IsActive;
        }
    }
}
