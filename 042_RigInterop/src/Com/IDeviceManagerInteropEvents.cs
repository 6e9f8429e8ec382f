/*
 * Attaches or detaches a device-list callback marshaled as a native function pointer; keep the
 * DeviceManagerDelegate referenced until detached, since a collected delegate leaves the pointer
 * dangling.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Rig.Interop.Com
{
    [Guid("0c3c22bc-7a66-4130-97ad-b5e9a910c221")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IDeviceManagerInteropEvents
    {
        [PreserveSig]
        void attachDeviceListChanged([In][MarshalAs(UnmanagedType.FunctionPtr)] DeviceManagerDelegate d);

        [PreserveSig]
        void detachDeviceListChanged([In][MarshalAs(UnmanagedType.FunctionPtr)] DeviceManagerDelegate d);
    }
}
