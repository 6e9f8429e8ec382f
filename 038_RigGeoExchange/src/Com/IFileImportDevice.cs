/*
 * Declares two COM interfaces: a host that takes imported file paths plus an end-of-measurement
 * signal, and a UI object whose runUI is handed that host.
 */
using System;
using System.Runtime.InteropServices;

namespace Rig.GeoExchange.Com
{
    [ComImport, Guid("49f6d3da-70e3-4659-be98-35fdaf5973ba"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IFileImportDevice
    {
        void dataReady([In, MarshalAs(UnmanagedType.LPWStr)] string filePath);

        void finishMeasurement();
    }

    [ComImport, Guid("6f03dc2d-189d-4c04-a043-f3bd1870eb6a"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IFileImportDeviceUI
    {
        void runUI(
           [In, MarshalAs(UnmanagedType.IUnknown)]
            object host);
    }
}
