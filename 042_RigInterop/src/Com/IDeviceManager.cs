/*
 * Drives native device discovery; enumDevices and getDevice lack PreserveSig, so they throw on
 * failing HRESULTs while the other calls return raw values.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Rig.Interop.Com
{
    [Guid("261979fe-6ade-4933-be1d-617d6ec47b8e")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IDeviceManager
    {
        [PreserveSig]
        void discoverDevices();

        IDeviceIterator enumDevices();

        IDevice getDevice(string deviceUri);

        /// <summary>
        /// Takes the interval as a 32-bit unsigned value and returns a one-byte bool.
        /// </summary>
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I1)]
        bool enableAutoDiscovery([In][MarshalAs(UnmanagedType.U4)] uint interval);

        [PreserveSig]
        void disableAutoDiscovery();
    }
}
