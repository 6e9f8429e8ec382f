/*
 * Exposes an indexed native int collection with the same size, element and tag members as the
 * other collection accessors.
 */
namespace Rig.Interop.Com;

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using UnmanagedType = System.Runtime.InteropServices.UnmanagedType;
using GuidAttribute = System.Runtime.InteropServices.GuidAttribute;

[ComImport, 
    Guid("29186373-649b-4efb-ae15-1ead9e376d0b"), 
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	
public interface IIntCollectionAccessor
{
    [PreserveSig]
    [return: MarshalAs(UnmanagedType.U4)]
    int getSize();

    [PreserveSig]
    void setSize([In, MarshalAs(UnmanagedType.U4)] int size, 
                 [In] IntPtr tag);

    /// <summary>
    /// Elements are plain 32-bit ints with no MarshalAs, so they are signed, unlike the unsigned
    /// index and size.
    /// </summary>
    [PreserveSig]
    int getValue([In, MarshalAs(UnmanagedType.U4)] int index);

    [PreserveSig]
    void setValue([In, MarshalAs(UnmanagedType.U4)] int index, 
                  [In] int value,
                  [In] IntPtr tag);
}
