/*
 * Gets a color as a native pointer and sets one by passing the struct by reference, with a
 * pointer-sized tag.
 */
namespace Rig.Interop.Com;

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using UnmanagedType = System.Runtime.InteropServices.UnmanagedType;
using GuidAttribute = System.Runtime.InteropServices.GuidAttribute;

[ComImport, 
    Guid("beafb894-8359-431e-a807-cf0ea8fefc1e"), 
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	
public interface IColorPropertyAccessor
{
    [PreserveSig]
    IntPtr getValue();

    [PreserveSig]
    void setValue([In] ref color value, [In] IntPtr tag);
}
