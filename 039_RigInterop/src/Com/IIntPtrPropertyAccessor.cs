/*
 * Gets and sets a pointer-sized value whose width follows the process: 4 bytes in a 32-bit process
 * and 8 in a 64-bit one.
 */
namespace Rig.Interop.Com;

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using UnmanagedType = System.Runtime.InteropServices.UnmanagedType;
using GuidAttribute = System.Runtime.InteropServices.GuidAttribute;

[ComImport, 
    Guid("0527e5c7-b158-49cf-a71c-ec308c0886ac"), 
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	
public interface IIntPtrPropertyAccessor
{
    [PreserveSig]
    IntPtr getValue();

    [PreserveSig]
    void setValue([In] IntPtr value, [In] IntPtr tag);
}
