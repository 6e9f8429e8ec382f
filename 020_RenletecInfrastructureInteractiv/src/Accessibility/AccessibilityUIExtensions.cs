/*
 * Defines an attached string property, ShortcutAction, that can be set on any FrameworkElement.
 * Its value names an action that ContextMenuShortcutBehavior looks up in the key-binding service
 * to show that action's shortcut on a menu item.
 */
using System.Windows;
using Renletec.Common.Utility.Windows;

namespace Renletec.Infrastructure.Interactivity.Accessibility
{
    public static class AccessibilityUIExtensions
    {
        #region ShortcutAction

        /// <summary>
        /// 导航快捷键绑定行为执行的操作。
        /// </summary>
        public static string GetShortcutAction(FrameworkElement obj)
        {
            return (string)obj.GetValue(ShortcutActionProperty);
        }

        public static void SetShortcutAction(FrameworkElement obj, string value)
        {
            obj.SetValue(ShortcutActionProperty, value);
        }

        /// <summary>
        /// The default is null, which ContextMenuShortcutBehavior treats the same as an empty
        /// string: the item shows no shortcut text.
        /// </summary>
        public static readonly DependencyProperty ShortcutActionProperty =
            DependencyProperty.RegisterAttached("ShortcutAction", typeof(string), typeof(AccessibilityUIExtensions),
            new PropertyMetadata(null));

        #endregion // ShortcutAction
    }
}
