/*
 * Moves keyboard focus from the element to the next element in tab order once the element is
 * loaded, immediately if it already is.
 */
using System.Windows;
using System.Windows.Input;

using Microsoft.Xaml.Behaviors;

namespace Renletec.Common.Utility.Windows.Behaviors
{
    /// <summary>
    /// This behavior moves the focus when <see cref="FrameworkElement"/> loaded.
    /// </summary>
    public class InitialFocusBehavior : Behavior<FrameworkElement>
    {
        /// <inheritdoc cref="OnAttached" />
        protected override void OnAttached()
        {
            base.OnAttached();
            if (AssociatedObject.IsLoaded)
            {
                AssociatedObject.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
            else
            {
                // The Loaded handler stays subscribed until detaching, so each later load of the
                // element moves focus again.
                AssociatedObject.Loaded += AssociatedObject_Loaded;
            }
        }

        /// <inheritdoc cref="OnDetaching" />
        protected override void OnDetaching()
        {
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
            base.OnDetaching();
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            AssociatedObject.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }
    }
}
