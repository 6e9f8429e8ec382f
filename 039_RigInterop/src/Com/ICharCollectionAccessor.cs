/*
 * Exposes an indexed native char collection with the same size, element and tag shape as the other
 * collection accessors.
 */
namespace Rig.Interop.Com;

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using UnmanagedType = System.Runtime.InteropServices.UnmanagedType;
using GuidAttribute = System.Runtime.InteropServices.GuidAttribute;

[ComImport, 
    Guid("808b41d1-5198-401e-a613-796f562bb290"), 
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	
public interface ICharCollectionAccessor
{
    [PreserveSig]
    [return: MarshalAs(UnmanagedType.U4)]
    int getSize();

    [PreserveSig]
    void setSize([In, MarshalAs(UnmanagedType.U4)] int size, 
                 [In] IntPtr tag);

    /// <summary>
    /// index goes out as unsigned 32-bit with no range check on this side, so passing -1 reaches
    /// native code as 4294967295.
    /// </summary>
    [PreserveSig]
    char getValue([In, MarshalAs(UnmanagedType.U4)] int index);

    [PreserveSig]
    void setValue([In, MarshalAs(UnmanagedType.U4)] int index, 
                  [In] char value,
                  [In] IntPtr tag);
}
