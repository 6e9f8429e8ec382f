using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Rig.Interop.Core;

namespace Rig.Interop.Com
{
    /// <summary>
    /// Declares notifications on plugin state changes
    /// </summary>
    [ComImport, Guid("82e28a6c-9c6f-4ce2-a57b-e5dbd40909c0"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IPluginManagerEvents
    {

        /// <summary>
        /// attaches a notification on plugin event
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void attachPluginStateChanged([MarshalAs(UnmanagedType.FunctionPtr)] PluginManagerDelegate d);

        /// <summary>
        /// removes an attached notifier
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void detachPluginStateChanged([MarshalAs(UnmanagedType.FunctionPtr)] PluginManagerDelegate d);
    }
}
