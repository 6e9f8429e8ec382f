/*
 * Exposes an indexed native collection of 64-bit longs, while size and index go out as unsigned
 * 32-bit values.
 */
namespace Rig.Interop.Com;

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using UnmanagedType = System.Runtime.InteropServices.UnmanagedType;
using GuidAttribute = System.Runtime.InteropServices.GuidAttribute;

[ComImport, 
    Guid("e1e00a16-a4e7-4901-af3a-2c3b9ebe800a"), 
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	
public interface ILongCollectionAccessor
{
    [PreserveSig]
    [return: MarshalAs(UnmanagedType.U4)]
    int getSize();

    [PreserveSig]
    void setSize([In, MarshalAs(UnmanagedType.U4)] int size, 
                 [In] IntPtr tag);

    /// <summary>
    /// Each element comes back by value as a signed 64-bit long.
    /// </summary>
    [PreserveSig]
    long getValue([In, MarshalAs(UnmanagedType.U4)] int index);

    [PreserveSig]
    void setValue([In, MarshalAs(UnmanagedType.U4)] int index, 
                  [In] long value,
                  [In] IntPtr tag);
}
