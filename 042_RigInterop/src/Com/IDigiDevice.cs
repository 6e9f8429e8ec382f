/*
 * Measurement device over COM: hasData returns a one-byte bool and getDataFormat returns a raw
 * unmanaged pointer, while startMeasurement and readData, which takes a caller-supplied IStream,
 * throw on failing HRESULTs.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Rig.Interop.Com
{
    [Guid("496d095c-4ab9-42a2-b3de-93032f13aa91")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDigiDevice
    {
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I1)]
        bool hasData();

        void startMeasurement();

        [PreserveSig]
        IntPtr getDataFormat();

        void readData([In][MarshalAs(UnmanagedType.Interface)] IStream pStream);
    }
}
