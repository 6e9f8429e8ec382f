/*
 * Defines constant string keys naming the client, order and copy-order quick-action shortcuts.
 */
namespace Renletec.Module.CompactView.Accessibility {

	internal static class Shortcuts {

		public const string kQuickActionClient = "QuickAction.Client";

		public const string kQuickActionOrder = "QuickAction.Order";

		public const string kQuickActionCopyOrder = "QuickAction.CopyOrder";

	}

}
