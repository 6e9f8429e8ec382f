/*
 * Exposes a device dump: two getters return raw unmanaged pointers for a file filter name and
 * extension, while readDump and writeDump exchange data through a caller-supplied COM IStream.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Rig.Interop.Com
{
    [Guid("2441f99a-57c0-46f9-9cfc-7c2850330962")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IDeviceDump
    {
        [PreserveSig]
        IntPtr getFileFilterName();

        [PreserveSig]
        IntPtr getFileExtension();

        void readDump([In][MarshalAs(UnmanagedType.Interface)] IStream dump);

        void writeDump([In][MarshalAs(UnmanagedType.Interface)] IStream dump);
    }
}
