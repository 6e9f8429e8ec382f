using System.Windows;
using System.Windows.Input;

namespace Renletec.Common.Utility.Windows.Input
{
    /// <summary>
    /// What an input command knows of the gesture that runs it: the device, the element it
    /// targets, the position on that element and the wheel delta. It can capture the device to the
    /// element until the gesture ends.
    /// </summary>
    public abstract class InputHandlerContext
    {
        static InputHandlerContext()
        {
            // The devices and wheel deltas are recorded from the first input on, so the first
            // gesture a command sees already has them.
            ExtendedProperties.TrackInput();
        }

        /// <summary>Where the gesture happened, relative to <see cref="CaptureTarget"/>; null without a target.</summary>
        public Point? EventPosition { get; protected set; }

        public int WheelDelta { get; protected set; }

        public IInputElement CaptureTarget { get; protected set; }

        public InputDevice Device { get; protected set; }

        public void Capture()
        {
            Capture(CaptureMode.Element);
        }

        /// <summary>Routes the device's input to <see cref="CaptureTarget"/>.</summary>
        public void Capture(CaptureMode mode)
        {
            if (Device is StylusDevice)
            {
                Stylus.Capture(CaptureTarget, mode);
            }
            else
            {
                Mouse.Capture(CaptureTarget, mode);
            }
        }

        public void ReleaseCapture()
        {
            if (Device is StylusDevice)
            {
                Stylus.Capture(null);
            }
            else
            {
                Mouse.Capture(null);
            }
        }

        protected void ResetEventProperties()
        {
            EventPosition = null;
            WheelDelta = 0;
            CaptureTarget = null;
            Device = null;
        }
    }
}
