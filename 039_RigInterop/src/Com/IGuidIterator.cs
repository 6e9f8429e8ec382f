/*
 * Binds a native iterator over Guids; every member uses PreserveSig, and get returns a native
 * pointer rather than a Guid value.
 */
namespace Rig.Interop.Com;

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using UnmanagedType = System.Runtime.InteropServices.UnmanagedType;
using GuidAttribute = System.Runtime.InteropServices.GuidAttribute;

[ComImport, 
    Guid("8ba27ba2-ad3c-47c7-8c97-57bf29f1f0b8"), 
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]

public interface IGuidIterator
{
    [PreserveSig]
    void next();

    [PreserveSig]
    void reset();

    /// <summary>
    /// UInt32 needs no MarshalAs, unlike the int-plus-U4 counts of the collection accessors.
    /// </summary>
    [PreserveSig]
    UInt32 getSize();

    [PreserveSig]
    [return: MarshalAs(UnmanagedType.I1)]
    bool isDone();

    [PreserveSig]
    IntPtr get();
}
