using System.Windows.Input;

namespace Renletec.Common.Utility.Windows.Input
{
    /// <summary>
    /// The mouse input a <see cref="MouseEventGesture"/> matches.
    /// </summary>
    public enum MouseEventKind
    {
        Down,
        Up,
        Move,
        Wheel,
    }

    /// <summary>
    /// A mouse gesture that also matches button releases and moves, for the input bindings that
    /// ExtendedInputBindingBehavior runs on those events (WPF runs them on presses and the wheel).
    /// It matches whatever modifier keys are down.
    /// </summary>
    public class MouseEventGesture : MouseGesture
    {
        public MouseEventKind Event { get; set; }

        /// <summary>
        /// The button pressed or released, any when null; for a move the button held, and with
        /// null a move with no button held.
        /// </summary>
        public MouseButton? Button { get; set; }

        public override bool Matches(object targetElement, InputEventArgs inputEventArgs)
        {
            var e = inputEventArgs as MouseEventArgs;
            switch (Event)
            {
                case MouseEventKind.Wheel:
                    return e is MouseWheelEventArgs;
                case MouseEventKind.Move:
                    return e != null && e.RoutedEvent == Mouse.MouseMoveEvent
                        && (Button.HasValue ? GetState(e, Button.Value) == MouseButtonState.Pressed
                            : e.LeftButton == MouseButtonState.Released && e.RightButton == MouseButtonState.Released && e.MiddleButton == MouseButtonState.Released);
                default:
                    return e is MouseButtonEventArgs b
                        && b.ButtonState == (Event == MouseEventKind.Down ? MouseButtonState.Pressed : MouseButtonState.Released)
                        && (!Button.HasValue || b.ChangedButton == Button.Value);
            }
        }

        private static MouseButtonState GetState(MouseEventArgs e, MouseButton button)
        {
            switch (button)
            {
                case MouseButton.Left: return e.LeftButton;
                case MouseButton.Right: return e.RightButton;
                case MouseButton.Middle: return e.MiddleButton;
                case MouseButton.XButton1: return e.XButton1;
                default: return e.XButton2;
            }
        }
    }
}
