/*
 * Keeps the shortcut text on a context menu's items in line with the current key bindings.
 * Whenever the menu opens or becomes visible, ProcessContextMenu resolves IKeyBindingService from
 * the Prism container. It then walks the MenuItems recursively, reading each one's ShortcutAction
 * attached property. The matching KeyGesture's display string for the current UI culture is
 * written into InputGestureText. Items with no action, or whose gesture is not a KeyGesture, get
 * empty text.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Prism.Ioc;
using Microsoft.Xaml.Behaviors;
using Renletec.Common.Prism.Modularity;
using Renletec.Infrastructure.Interactivity.Accessibility;
using Renletec.Services;

namespace Renletec.Infrastructure.Interactivity.Behaviors
{
    public class ContextMenuShortcutBehavior : Behavior<ContextMenu>
    {
        #region Methods

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.ContextMenuOpening += AssociatedObject_ContextMenuOpening;
            AssociatedObject.IsVisibleChanged += AssociatedObject_IsVisibleChanged;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.ContextMenuOpening -= AssociatedObject_ContextMenuOpening;
            AssociatedObject.IsVisibleChanged -= AssociatedObject_IsVisibleChanged;
            base.OnDetaching();
        }

        #endregion // Methods

        #region Private Methods

        private void AssociatedObject_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the change to visible refreshes the text; hiding the menu leaves it as it is.
            if ((bool)e.NewValue == false) return;

            ProcessContextMenu(sender as ContextMenu);
        }

        private void AssociatedObject_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            ProcessContextMenu(sender as ContextMenu);
        }

        private void ProcessContextMenu(ContextMenu contextMenu)
        {
            if (contextMenu == null) return;
            // TryResolve yields null when the service is not registered, and the menu is then left
            // unchanged.
            var service = ContainerLocator.Container.TryResolve<IKeyBindingService>();
            if (service == null) return;
            // OfType skips separators, other non-MenuItem entries and their subtrees; a menu
            // filled from data items rather than MenuItems yields nothing here.
            foreach (var item in contextMenu.Items.OfType<MenuItem>())
            {
                ProcessItem(item, service);
            }
        }

        private void ProcessItem(MenuItem item, IKeyBindingService service)
        {
            if (item == null) return;
            var action = AccessibilityUIExtensions.GetShortcutAction(item);
            if (!string.IsNullOrEmpty(action))
            {
                // The pattern match fails both for a null gesture and for non-key gestures such as
                // mouse gestures, so those cases clear the text.
                if (service.Shortcut[action].Gesture is KeyGesture gesture)
                {
                    item.InputGestureText = gesture.GetDisplayStringForCulture(
                        System.Threading.Thread.CurrentThread.CurrentUICulture);
                }
                else
                {
                    item.InputGestureText = string.Empty;
                }
            }
            else item.InputGestureText = string.Empty;
            // Recursing into submenus gives nested items the same treatment at any depth.
            if (item.HasItems)
            {
                foreach (var child in item.Items.OfType<MenuItem>())
                {
                    ProcessItem(child, service);
                }
            }
        }

        #endregion // Private Methods
    }
}
