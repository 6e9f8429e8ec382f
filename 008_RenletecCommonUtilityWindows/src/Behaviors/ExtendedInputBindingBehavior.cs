/*
 * Runs the element's own InputBindings for mouse-move, mouse-up and key-up input. Each of these
 * events is looked up among the element's InputBindings, and the command of a binding whose
 * gesture matches is executed. The handlers are attached on attach and on each Loaded, and removed
 * on Unloaded and on detaching. m_detachEvents records whether they are currently subscribed, so
 * they are never added twice.
 */
using System.Windows;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace Renletec.Common.Utility.Windows.Behaviors
{
    /// <summary>
    /// Executes defined InputBindings on a specified input event.
    /// </summary>
    public class ExtendedInputBindingBehavior : Behavior<FrameworkElement>
    {
        // Variables

        private bool m_detachEvents;

        // Constructors

        /// <inheritdoc cref="OnAttached" />
        protected override void OnAttached()
        {
            //Called after the Behavior is attached to an AssociatedObject.

            //Override this to hook up functionality to the AssociatedObject.
            base.OnAttached();
            // Input handlers are attached at once so an element that is already loaded works; a
            // later Loaded skips reattaching because m_detachEvents is then true.
            AttachEvents();
            AssociatedObject.Loaded += AssociatedObject_Loaded;
            AssociatedObject.Unloaded += AssociatedObject_Unloaded;
        }

        /// <inheritdoc cref="OnDetaching" />
        protected override void OnDetaching()
        {
            // m_detachEvents is true only while the three input handlers are subscribed, so they
            // are removed only when present.
            if (m_detachEvents)
            {
                DetachInputEvents();
            }
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
            AssociatedObject.Unloaded -= AssociatedObject_Unloaded;
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
            AssociatedObject.Unloaded -= AssociatedObject_Unloaded;
            base.OnDetaching();
        }

        private void AssociatedObject_KeyUp(object sender, KeyEventArgs e)
        {
            TranslateInput(sender as IInputElement, e);
        }

        private void AssociatedObject_MouseUp(object sender, MouseButtonEventArgs e)
        {
            TranslateInput(sender as IInputElement, e);
        }

        private void AssociatedObject_MouseMove(object sender, MouseEventArgs e)
        {
            TranslateInput(sender as IInputElement, e);
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // After an Unloaded has removed the input handlers, the next Loaded subscribes them
            // again.
            if (!m_detachEvents)
            {
                AttachEvents();
            }
        }

        private void AssociatedObject_Unloaded(object sender, RoutedEventArgs e)
        {
            if (m_detachEvents)
            {
                DetachInputEvents();
            }
        }

        private void AttachEvents()
        {
            AssociatedObject.MouseMove += AssociatedObject_MouseMove;
            AssociatedObject.MouseUp += AssociatedObject_MouseUp;
            AssociatedObject.KeyUp += AssociatedObject_KeyUp;
            m_detachEvents = true;
        }

        private void DetachInputEvents()
        {
            AssociatedObject.MouseMove -= AssociatedObject_MouseMove;
            AssociatedObject.MouseUp -= AssociatedObject_MouseUp;
            AssociatedObject.KeyUp -= AssociatedObject_KeyUp;
            m_detachEvents = false;
        }

        private InputBinding FindMatch(object sender, InputEventArgs e)
        {
            // Bindings are scanned from last to first, so when two share a gesture the one added
            // later wins; bindings lacking a command or a gesture are skipped.
            for (int i = AssociatedObject.InputBindings.Count - 1; i >= 0; i--)
            {
                InputBinding binding = AssociatedObject.InputBindings[i];
                if (binding.Command != null && binding.Gesture != null && binding.Gesture.Matches(sender, e))
                {
                    return binding;
                }
            }
            return null;
        }

        private void TranslateInput(IInputElement targetElement, InputEventArgs args)
        {
            if (targetElement == null || args == null)
            {
                return;
            }

            InputBinding command = FindMatch(targetElement, args);
            if (command == null)
            {
                return;
            }

            bool hasReset = true;
            // CommandTarget, when set, replaces the element that raised the event; the target is
            // used only for routed commands.
            IInputElement target = command.CommandTarget ?? targetElement;
            RoutedCommand routedCommand = command.Command as RoutedCommand;

            // Routed commands are queried and executed against the target so they route from
            // there; any other ICommand receives only the parameter.
            if (routedCommand != null)
            {
                if (routedCommand.CanExecute(command.CommandParameter, target))
                {
                    hasReset = false;
                    routedCommand.Execute(command.CommandParameter, target);
                }
            }
            else if (command.Command.CanExecute(command.CommandParameter))
            {
                command.Command.Execute(command.CommandParameter);
            }

            // Handled becomes true only when a routed command ran; a plain ICommand that executes,
            // or a routed command that cannot execute, leaves the event unhandled so it keeps
            // routing.
            args.Handled = !hasReset;
        }
    }
}
