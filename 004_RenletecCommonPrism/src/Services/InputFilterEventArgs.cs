/*
 * Event data pairing a device identifier string with a WPF input event. Both are set once in the
 * constructor and cannot be changed afterward.
 */
namespace Renletec.Common.Prism.Services
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Threading;
    using Renletec.Common.Utility;

    public class InputFilterEventArgs : EventArgs
    {
        public InputFilterEventArgs(string deviceID, InputEventArgs inputEvent)
        {
            DeviceID = deviceID;
            InputEvent = inputEvent;
        }

        public string DeviceID { get; private set; }

        public InputEventArgs InputEvent { get; private set; }
    }
}
