using System;
using System.Runtime.InteropServices;

namespace Rig.Interop
{
    /// <summary>
    /// A notification from a native object. The message pointer is valid only during the callback,
    /// so its text is copied here.
    /// </summary>
    public class NotificationEventArgs : EventArgs
    {
        public NotificationEventArgs(IntPtr message, NotificationSeverity severity)
        {
            Message = Marshal.PtrToStringUni(message);
            Severity = severity;
        }

        public string Message { get; private set; }

        public NotificationSeverity Severity { get; private set; }
    }
}
