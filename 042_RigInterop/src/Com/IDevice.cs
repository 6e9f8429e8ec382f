/*
 * Maps a native device's COM vtable; every method is PreserveSig, so its native return value comes
 * back unchanged and no HRESULT is turned into an exception.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Rig.Interop.Com
{
    [Guid("92e64fb4-c645-469b-8315-ef9e83ad5fe6")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDevice
    {
        [PreserveSig]
        DeviceType getType();

        [PreserveSig]
        DeviceState getState();

        /// <summary>
        /// Both URI getters hand back a raw unmanaged pointer, not a managed string.
        /// </summary>
        [PreserveSig]
        IntPtr getUri();

        [PreserveSig]
        IntPtr getPortUri();

        [PreserveSig]
        uint getLastError();

        [PreserveSig]
        void stopRunningOperation();
    }
}
