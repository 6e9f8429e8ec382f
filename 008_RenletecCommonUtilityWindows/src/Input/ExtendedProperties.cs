using System.Windows;
using System.Windows.Input;

namespace Renletec.Common.Utility.Windows.Input
{
    /// <summary>
    /// The device of the last mouse or stylus input and the last wheel delta, recorded on every
    /// element the input passed through, for the input commands to read.
    /// </summary>
    public static class ExtendedProperties
    {
        public static readonly DependencyProperty LastUsedInputDeviceProperty = DependencyProperty.RegisterAttached(
            "LastUsedInputDevice", typeof(InputDevice), typeof(ExtendedProperties), new PropertyMetadata(null));

        public static readonly DependencyProperty MouseWheelDeltaProperty = DependencyProperty.RegisterAttached(
            "MouseWheelDelta", typeof(int), typeof(ExtendedProperties), new PropertyMetadata(0));

        private static bool s_tracking;

        public static InputDevice GetLastUsedInputDevice(DependencyObject element) => (InputDevice)element.GetValue(LastUsedInputDeviceProperty);

        public static void SetLastUsedInputDevice(DependencyObject element, InputDevice value) => element.SetValue(LastUsedInputDeviceProperty, value);

        public static int GetMouseWheelDelta(DependencyObject element) => (int)element.GetValue(MouseWheelDeltaProperty);

        public static void SetMouseWheelDelta(DependencyObject element, int value) => element.SetValue(MouseWheelDeltaProperty, value);

        /// <summary>
        /// Records mouse input (a stylus's promoted input under its stylus device) on every element
        /// it reaches, handled or not.
        /// </summary>
        internal static void TrackInput()
        {
            if (s_tracking)
            {
                return;
            }

            s_tracking = true;
            var onMouse = new MouseEventHandler(OnMouseInput);
            EventManager.RegisterClassHandler(typeof(UIElement), Mouse.PreviewMouseDownEvent, new MouseButtonEventHandler(OnMouseInput), true);
            EventManager.RegisterClassHandler(typeof(UIElement), Mouse.PreviewMouseUpEvent, new MouseButtonEventHandler(OnMouseInput), true);
            EventManager.RegisterClassHandler(typeof(UIElement), Mouse.PreviewMouseMoveEvent, onMouse, true);
            EventManager.RegisterClassHandler(typeof(UIElement), Mouse.PreviewMouseWheelEvent, new MouseWheelEventHandler(OnMouseWheel), true);
        }

        private static void OnMouseInput(object sender, MouseEventArgs e)
        {
            SetLastUsedInputDevice((DependencyObject)sender, (InputDevice)e.StylusDevice ?? e.MouseDevice);
        }

        private static void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            OnMouseInput(sender, e);
            SetMouseWheelDelta((DependencyObject)sender, e.Delta);
        }
    }
}
