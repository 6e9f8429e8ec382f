/*
 * Gets and sets an aabox value on a native property.
 */
namespace Rig.Interop.Com;

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using UnmanagedType = System.Runtime.InteropServices.UnmanagedType;
using GuidAttribute = System.Runtime.InteropServices.GuidAttribute;

[ComImport,
    Guid("0dde0fa6-332c-4ca3-845e-8969182802e1"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]

public interface IAABoxPropertyAccessor
{
    /// <summary>
    /// Returns a native address, not an aabox, so the struct must be read from that pointer.
    /// </summary>
    [PreserveSig]
    IntPtr getValue();

    /// <summary>
    /// ref passes the struct by address, and tag travels as a pointer-sized value.
    /// </summary>
    [PreserveSig]
    void setValue([In] ref aabox value, [In] IntPtr tag);
}
