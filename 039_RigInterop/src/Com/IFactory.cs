/*
 * Declares the two leading slots, getType and getClass, which the other factory bindings repeat in
 * the same order.
 */
namespace Rig.Interop.Com;

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using UnmanagedType = System.Runtime.InteropServices.UnmanagedType;
using GuidAttribute = System.Runtime.InteropServices.GuidAttribute;

[ComImport, 
    Guid("71eda466-7e38-4b8e-8e6b-e544bbb6899d"), 
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]

public interface IFactory
{
    /// <summary>
    /// Returns a raw native pointer that the caller has to read itself.
    /// </summary>
    [PreserveSig]
    IntPtr getType();

    [PreserveSig]
    [return: MarshalAs(UnmanagedType.I4)]
    FactoryClass getClass();
}
