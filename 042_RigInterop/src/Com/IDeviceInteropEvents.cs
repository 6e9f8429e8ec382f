/*
 * Attaches or detaches a device-state callback marshaled as a native function pointer, so the
 * delegate must stay referenced until detached or garbage collection invalidates the pointer.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Rig.Interop.Com
{
    [Guid("fb331851-898b-4b35-bd1d-1aa34dca2fda")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IDeviceInteropEvents
    {
        [PreserveSig]
        void attachDeviceStateChanged([In][MarshalAs(UnmanagedType.FunctionPtr)] DeviceStateDelegate d);

        [PreserveSig]
        void detachDeviceStateChanged([In][MarshalAs(UnmanagedType.FunctionPtr)] DeviceStateDelegate d);
    }
}
