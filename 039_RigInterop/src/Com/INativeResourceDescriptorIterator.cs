namespace Rig.Interop.Com;

using System;
using System.Runtime.InteropServices;

/// <summary>
/// Cursor over resource descriptors, in the order of the other iterators. The tree holds no IID
/// for it: this one is chosen here and must match the engine that is loaded.
/// </summary>
[ComImport,
    Guid("f569cf1f-0a9e-4432-be12-c9ba4219706e"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]

public interface INativeResourceDescriptorIterator
{
    [PreserveSig]
    void next();

    [PreserveSig]
    void reset();

    [PreserveSig]
    UInt32 getSize();

    [PreserveSig]
    [return: MarshalAs(UnmanagedType.I1)]
    bool isDone();

    INativeResourceDescriptor get();
}
