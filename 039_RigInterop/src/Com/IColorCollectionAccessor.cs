/*
 * Exposes an indexed native collection of color values, with a count, access by index and a tag on
 * each change.
 */
namespace Rig.Interop.Com;

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using UnmanagedType = System.Runtime.InteropServices.UnmanagedType;
using GuidAttribute = System.Runtime.InteropServices.GuidAttribute;

[ComImport, 
    Guid("791621a8-17cd-43d2-ae9f-3f9b886927a5"), 
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	
public interface IColorCollectionAccessor
{
    [PreserveSig]
    [return: MarshalAs(UnmanagedType.U4)]
    int getSize();

    [PreserveSig]
    void setSize([In, MarshalAs(UnmanagedType.U4)] int size, 
                 [In] IntPtr tag);

    /// <summary>
    /// Returns the element's native address, not a color, so the struct must be copied from it;
    /// setValue instead passes one by reference.
    /// </summary>
    [PreserveSig]
    IntPtr getValue([In, MarshalAs(UnmanagedType.U4)] int index);

    [PreserveSig]
    void setValue([In, MarshalAs(UnmanagedType.U4)] int index, 
                  [In] ref color value,
                  [In] IntPtr tag);
}
