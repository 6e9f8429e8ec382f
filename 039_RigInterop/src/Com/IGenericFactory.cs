/*
 * Binds a factory that creates objects of unspecified type, after the getType and getClass slots
 * of IFactory.
 */
namespace Rig.Interop.Com;

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using UnmanagedType = System.Runtime.InteropServices.UnmanagedType;
using GuidAttribute = System.Runtime.InteropServices.GuidAttribute;

[ComImport, 
    Guid("98b4d838-ba4f-499d-b184-fcbf55146b95"), 
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]

public interface IGenericFactory
{
    [PreserveSig]
    IntPtr getType();

    [PreserveSig]
    [return: MarshalAs(UnmanagedType.I4)]
    FactoryClass getClass();

    /// <summary>
    /// The object is returned as IUnknown, so callers cast it to the interface they need, which
    /// triggers QueryInterface.
    /// </summary>
    [return: MarshalAs(UnmanagedType.IUnknown)]
    object createObject();
}
