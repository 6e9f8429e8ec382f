using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Rig.Interop.Com
{
    /// <summary>
    /// The host keeps a function pointer to the delegate. Hold a managed reference to it until
    /// after detachNotification, or it may be collected while still called.
    /// </summary>
    [ComImport, Guid("51c355cd-efb7-4914-a93d-b981e6b8dc1f"),
     InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISupportsNotificationEvents
    {
        /// <summary>
        /// attach a callback to get notification update
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void attachNotification([In, MarshalAs(UnmanagedType.FunctionPtr)] NotificationDelegate handler);

        /// <summary>
        /// detach a previously attached callback to get notification updates
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void detachNotification([In, MarshalAs(UnmanagedType.FunctionPtr)] NotificationDelegate handler);
    }
}
