using System.Windows;
using System.Windows.Interop;
using Microsoft.Xaml.Behaviors;

namespace Renletec.Common.Utility.Windows.Behaviors
{
    /// <summary>
    /// This behavior disable outer controls when inner dialogs is show.
    /// </summary>
    public class DisableOnModalBehavior : Behavior<FrameworkElement>
    {
        // Variables

        private int m_enterCalls;
        private bool m_savedState;

        // Methods

        /// <inheritdoc cref="OnAttached" />
        protected override void OnAttached()
        {
            //Called after the Behavior is attached to an AssociatedObject.

            //Override this to hook up functionality to the AssociatedObject.
            base.OnAttached();
            // These are static thread events, so a modal dialog opened anywhere on this thread
            // disables the element until the behavior is detached.
            ComponentDispatcher.EnterThreadModal += ComponentDispatcher_EnterThreadModal;
            ComponentDispatcher.LeaveThreadModal += ComponentDispatcher_LeaveThreadModal;
        }

        /// <inheritdoc cref="OnDetaching" />
        protected override void OnDetaching()
        {
            ComponentDispatcher.EnterThreadModal -= ComponentDispatcher_EnterThreadModal;
            ComponentDispatcher.LeaveThreadModal -= ComponentDispatcher_LeaveThreadModal;
            base.OnDetaching();
        }

        private void ComponentDispatcher_EnterThreadModal(object sender, System.EventArgs e)
        {
            if (AssociatedObject != null)
            {
                // The counter handles nested modal dialogs. The state is saved only on the first
                // enter and restored only when the last one leaves. With two nested dialogs, the
                // original IsEnabled returns after the second leave.
                if (m_enterCalls++ == 0)
                {
                    m_savedState = AssociatedObject.IsEnabled;
                }
                AssociatedObject.IsEnabled = false;
            }
        }

        private void ComponentDispatcher_LeaveThreadModal(object sender, System.EventArgs e)
        {
            if (AssociatedObject != null)
            {
                if (--m_enterCalls == 0)
                {
                    AssociatedObject.IsEnabled = m_savedState;
                }
            }
        }
    }
}
