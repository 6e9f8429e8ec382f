/*
 * Registers managed callbacks, marshaled as native function pointers, for finished tool cycles.
 */
using System;
using System.Runtime.InteropServices;

namespace Rig.Interop.Com
{
    /// <summary>
    /// Keep the delegate referenced until it is detached, because the native pointer alone doesn't
    /// stop collection.
    /// </summary>
    internal delegate void ToolEventDelegate(int toolId);

    [ComImport]
    [Guid("f2aad53f-3bde-4684-81b3-5ba06fbd31f2")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IToolInteropEvents
    {
        [PreserveSig]
        void attachToolCycleFinished([MarshalAs(UnmanagedType.FunctionPtr)] ToolEventDelegate d);
        [PreserveSig]
        void detachToolCycleFinished([MarshalAs(UnmanagedType.FunctionPtr)] ToolEventDelegate d);
    }
}
