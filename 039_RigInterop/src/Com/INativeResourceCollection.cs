namespace Rig.Interop.Com;

using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

/// <summary>
/// A library of named resources handed to native code, which reads and writes its entries through
/// streams (see Rig.Interop.Resources.ComResourceAccessorAdaptor). The tree holds no IID for it:
/// this one is chosen here and must match the engine that is loaded.
/// </summary>
[ComImport,
    Guid("5279f1a6-dcbc-4db5-ac82-394dc94e5de3"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]

public interface INativeResourceCollection
{
    [PreserveSig]
    [return: MarshalAs(UnmanagedType.I1)]
    bool containsResource([In, MarshalAs(UnmanagedType.LPWStr)] string resourcePath);

    void readResource([In, MarshalAs(UnmanagedType.LPWStr)] string resourcePath, [In, MarshalAs(UnmanagedType.Interface)] IStream stream);

    void writeResource([In, MarshalAs(UnmanagedType.LPWStr)] string resourcePath, [In, MarshalAs(UnmanagedType.Interface)] IStream stream);
}
