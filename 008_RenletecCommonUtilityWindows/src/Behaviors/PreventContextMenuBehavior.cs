using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace Renletec.Common.Utility.Windows.Behaviors
{
    /// <summary>
    /// Prevent the display of associated element <see cref="ContextMenu"/>.
    /// </summary>
    public sealed class PreventContextMenuBehavior : Behavior<FrameworkElement>
    {
        // Variables

        /// <summary>
        /// Delegate created on initialization to avoid runtime creation
        /// </summary>
        private ContextMenuEventHandler m_handler;

        // Constructors

        /// <inheritdoc/>
        public PreventContextMenuBehavior()
        {
            // Delegate creation onetime
            m_handler = new ContextMenuEventHandler(OnContextMenuOpening);
        }

        // Methods

        /// <inheritdoc/>
        protected override void OnAttached()
        {
            // ContextMenuOpening bubbles, so opening requests from child elements also arrive
            // here.
            AssociatedObject.ContextMenuOpening += m_handler;
            base.OnAttached();
        }

        /// <inheritdoc/>
        protected override void OnDetaching()
        {
            AssociatedObject.ContextMenuOpening -= m_handler;
            base.OnDetaching();
        }

        /// <summary>
        /// Handles the ContextMenuOpening event
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Marking the event handled stops the menu from opening. The element's ContextMenu
            // property itself is left untouched.
            e.Handled = true;
        }
    }
}
