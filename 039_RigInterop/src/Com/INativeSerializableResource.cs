namespace Rig.Interop.Com;

using System;
using System.Runtime.InteropServices;

/// <summary>
/// A native resource that reads or writes itself as the named entry of a resource collection. The
/// tree holds no IID for it: this one is chosen here and must match the engine that is loaded.
/// </summary>
[ComImport,
    Guid("8c9f1b3b-b55d-4529-80e1-fdd622e60f62"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]

public interface INativeSerializableResource
{
    void readResource([In, MarshalAs(UnmanagedType.LPWStr)] string fileName, [In, MarshalAs(UnmanagedType.Interface)] INativeResourceCollection collection);

    void writeResource([In, MarshalAs(UnmanagedType.LPWStr)] string fileName, [In, MarshalAs(UnmanagedType.Interface)] INativeResourceCollection collection);
}
