/*
 * Exposes an indexed native float collection: the count goes through getSize and setSize, the
 * elements through getValue and setValue, and each setter carries a tag.
 */
namespace Rig.Interop.Com;

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using UnmanagedType = System.Runtime.InteropServices.UnmanagedType;
using GuidAttribute = System.Runtime.InteropServices.GuidAttribute;

[ComImport, 
    Guid("f249fca1-d519-4d26-adbf-f10eeebde5eb"), 
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	
public interface IFloatCollectionAccessor
{
    [PreserveSig]
    [return: MarshalAs(UnmanagedType.U4)]
    int getSize();

    /// <summary>
    /// size goes out as unsigned, so passing -1 arrives as 4294967295.
    /// </summary>
    [PreserveSig]
    void setSize([In, MarshalAs(UnmanagedType.U4)] int size, 
                 [In] IntPtr tag);

    [PreserveSig]
    float getValue([In, MarshalAs(UnmanagedType.U4)] int index);

    [PreserveSig]
    void setValue([In, MarshalAs(UnmanagedType.U4)] int index, 
                  [In] float value,
                  [In] IntPtr tag);
}
