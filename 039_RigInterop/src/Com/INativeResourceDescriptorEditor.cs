namespace Rig.Interop.Com;

using System;
using System.Runtime.InteropServices;

/// <summary>
/// Changes the identity of a native resource. The tree holds no IID for it: this one is chosen
/// here and must match the engine that is loaded.
/// </summary>
[ComImport,
    Guid("6850e998-aa1a-4db1-9c2c-daef2a5d1eb1"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]

public interface INativeResourceDescriptorEditor
{
    void setLibraryID([In] ref Guid libraryId);

    void setResourceID([In] ref Guid resourceId);

    void setResourceName([In, MarshalAs(UnmanagedType.LPWStr)] string name);

    void setResourceVersion([In] uint version);
}
