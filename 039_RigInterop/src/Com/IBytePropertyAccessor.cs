/*
 * Gets and sets one byte on a native property; both members use PreserveSig, so no HRESULT is
 * checked and a failure raises no exception.
 */
namespace Rig.Interop.Com;

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using UnmanagedType = System.Runtime.InteropServices.UnmanagedType;
using GuidAttribute = System.Runtime.InteropServices.GuidAttribute;

[ComImport, 
    Guid("1f379747-4cc6-4577-9d2b-4993b848d9c7"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	
public interface IBytePropertyAccessor
{
    [PreserveSig]
    byte getValue();

    [PreserveSig]
    void setValue([In] byte value, [In] IntPtr tag);
}
