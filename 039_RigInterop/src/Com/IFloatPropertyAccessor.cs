/*
 * Gets and sets a single-precision float on a native property; the float travels as a plain 32-bit
 * value with a pointer-sized tag.
 */
namespace Rig.Interop.Com;

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using UnmanagedType = System.Runtime.InteropServices.UnmanagedType;
using GuidAttribute = System.Runtime.InteropServices.GuidAttribute;

[ComImport, 
    Guid("4fe67919-c291-47fe-aa7b-0b6a04db71ca"), 
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	
public interface IFloatPropertyAccessor
{
    [PreserveSig]
    float getValue();

    [PreserveSig]
    void setValue([In] float value, [In] IntPtr tag);
}
