/*
 * Gets and sets one char on a native property.
 */
namespace Rig.Interop.Com;

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using UnmanagedType = System.Runtime.InteropServices.UnmanagedType;
using GuidAttribute = System.Runtime.InteropServices.GuidAttribute;

[ComImport, 
    Guid("b3bb2239-b580-49ab-9ba6-5a4ef19fe740"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	
public interface ICharPropertyAccessor
{
    [PreserveSig]
    char getValue();

    /// <summary>
    /// tag is a pointer-sized value that this interface passes on without reading it.
    /// </summary>
    [PreserveSig]
    void setValue([In] char value, [In] IntPtr tag);
}
