/*
 * Exposes an indexed native byte collection: getSize and setSize handle the count, getValue and
 * setValue handle single elements, and every setter carries a pointer-sized tag.
 */
namespace Rig.Interop.Com;

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using UnmanagedType = System.Runtime.InteropServices.UnmanagedType;
using GuidAttribute = System.Runtime.InteropServices.GuidAttribute;

[ComImport, 
    Guid("3ed4314a-e1d4-43f9-9aae-262e74cb2dbe"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	
public interface IByteCollectionAccessor
{
    /// <summary>
    /// U4 reads an unsigned count, so a native size above 2147483647 appears here as a negative
    /// int.
    /// </summary>
    [PreserveSig]
    [return: MarshalAs(UnmanagedType.U4)]
    int getSize();

    [PreserveSig]
    void setSize([In, MarshalAs(UnmanagedType.U4)] int size, 
                 [In] IntPtr tag);

    [PreserveSig]
    byte getValue([In, MarshalAs(UnmanagedType.U4)] int index);

    [PreserveSig]
    void setValue([In, MarshalAs(UnmanagedType.U4)] int index, 
                  [In] byte value,
                  [In] IntPtr tag);
}
