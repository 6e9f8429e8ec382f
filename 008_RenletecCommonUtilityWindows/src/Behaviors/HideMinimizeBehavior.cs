using System;
using System.Windows;

using Microsoft.Xaml.Behaviors;

namespace Renletec.Common.Utility.Windows.Behaviors
{
    /// <summary>
    /// This behavior allow hide the <see cref="Window"/> minimize button.
    /// </summary>
    public sealed class HideMinimizeBehavior : Behavior<Window>
    {
        // Variables

        /// <summary>
        /// Delegate created on initialization to avoid runtime creation
        /// </summary>
        private EventHandler m_handler;

        // Constructors

        /// <inheritdoc/>
        public HideMinimizeBehavior()
        {
            // Delegate creation onetime
            m_handler = new EventHandler(OnWindowInitialized);
        }

        // Methods

        /// <inheritdoc/>
        protected override void OnAttached()
        {
            base.OnAttached();

            // The extension is applied only to initialized windows. Earlier attachment waits for
            // Initialized, and the handler then unsubscribes so it runs once.
            if (AssociatedObject.IsInitialized)
            {
                AssociatedObject.HideMiminizeButton();
            }
            else
            {
                AssociatedObject.Initialized += m_handler;
            }
        }

        private void OnWindowInitialized(object sender, EventArgs e)
        {
            AssociatedObject.HideMiminizeButton();
            AssociatedObject.Initialized -= m_handler;
        }
    }
}
