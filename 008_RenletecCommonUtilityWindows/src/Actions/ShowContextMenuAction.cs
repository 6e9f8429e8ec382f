using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls;

namespace Renletec.Common.Utility.Windows.Actions
{
    /// <summary>
    /// Opens the menu.
    /// </summary>
    public sealed class ShowContextMenuAction : TriggerAction<FrameworkElement>
    {
        #region code

        #region overrides

        /// <summary>
        /// Invokes the action.
        /// </summary>
        /// <param name="parameter">The parameter to the action. If the action does not require a parameter, the parameter may be set to a null reference.</param>
        protected override void Invoke(object parameter)
        {
            // The action does nothing if it is not attached.
            if (this.AssociatedObject == null)
                return;

            // Only a menu set through the ContextMenu property is opened; an element without one
            // is left unchanged.
            ContextMenu contextMenu = ContextMenuService.GetContextMenu(this.AssociatedObject);

            if (contextMenu != null)
            {
                // Placement and target are set before IsOpen, so the menu opens positioned against
                // this element.
                contextMenu.Placement = ContextMenuService.GetPlacement(this.AssociatedObject);
                contextMenu.PlacementTarget = this.AssociatedObject;
                contextMenu.IsOpen = true;

                // The weak handler lets the menu be collected without this action keeping it
                // alive. The handler removes itself on close, so each opening adds exactly one
                // subscription.
                WeakEventManager<ContextMenu, RoutedEventArgs>.AddHandler(contextMenu, "Closed", OnMenuClosed);

                // Hit testing is switched off while the menu is open, which stops a second click
                // from triggering the action again until the menu closes.
                this.AssociatedObject.IsHitTestVisible = false;
            }
        }
        #endregion

        #region private methods

        /// <summary>
        /// Fires when the context menu closes.
        /// </summary>
        /// <param name="sender">Expected to be a DependencyObject.</param>
        /// <param name="e">Event arugments with information about the context menu.</param>
        private void OnMenuClosed(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.AssociatedObject == null)
                return;

            // Hit testing is restored before the handler is removed, so the element becomes
            // clickable again even when the source is not a ContextMenu.
            this.AssociatedObject.IsHitTestVisible = true;

            ContextMenu contextMenu = e.Source as ContextMenu;

            if (contextMenu != null)
                WeakEventManager<ContextMenu, RoutedEventArgs>.RemoveHandler(contextMenu, "Closed", OnMenuClosed);
        }
        #endregion

        #endregion
    }
}
