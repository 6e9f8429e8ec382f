namespace Rig.Interop.Com;

using System;
using System.Runtime.InteropServices;

/// <summary>
/// Identity of a native resource, in the vtable order of Rig.Interop.Core's private copy. The Guid
/// and name pointers stay owned by the native object and are copied by the caller.
/// </summary>
[ComImport,
    Guid("8521df1a-25a0-4599-a107-d2dfa9b23d10"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]

public interface INativeResourceDescriptor
{
    [PreserveSig]
    IntPtr getLibraryID();

    [PreserveSig]
    IntPtr getResourceID();

    [PreserveSig]
    IntPtr getResourceName();

    [PreserveSig]
    int getResourceVersion();
}
