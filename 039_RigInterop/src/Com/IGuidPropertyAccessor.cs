/*
 * Gets a Guid as a native pointer and sets one through ref, which passes the 16-byte struct by
 * address along with a tag.
 */
namespace Rig.Interop.Com;

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using UnmanagedType = System.Runtime.InteropServices.UnmanagedType;
using GuidAttribute = System.Runtime.InteropServices.GuidAttribute;

[ComImport, 
    Guid("3efa162e-27e4-458d-b0c0-915effec4dd6"), 
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	
public interface IGuidPropertyAccessor
{
    [PreserveSig]
    IntPtr getValue();

    [PreserveSig]
    void setValue([In] ref Guid value, [In] IntPtr tag);
}
