/*
 * Gets and sets a signed 32-bit int on a native property, with PreserveSig on both members, so no
 * HRESULT is checked.
 */
namespace Rig.Interop.Com;

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using UnmanagedType = System.Runtime.InteropServices.UnmanagedType;
using GuidAttribute = System.Runtime.InteropServices.GuidAttribute;

[ComImport, 
    Guid("3f0bc901-403c-42bd-a230-991c979aa380"), 
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	
public interface IIntPropertyAccessor
{
    [PreserveSig]
    int getValue();

    [PreserveSig]
    void setValue([In] int value, [In] IntPtr tag);
} 
