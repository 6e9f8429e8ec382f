/*
 * Gets and sets a signed 64-bit long on a native property; with PreserveSig on both members, a
 * failure raises no exception.
 */
namespace Rig.Interop.Com;

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using UnmanagedType = System.Runtime.InteropServices.UnmanagedType;
using GuidAttribute = System.Runtime.InteropServices.GuidAttribute;

[ComImport,
    Guid("48c7dcb8-5bfb-4cba-b191-00e3b3c8ca8b"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]

public interface ILongPropertyAccessor
{
    [PreserveSig]
    long getValue();

    [PreserveSig]
    void setValue([In] long value, [In] IntPtr tag);
}
