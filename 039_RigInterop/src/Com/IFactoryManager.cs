/*
 * Registers, removes and looks up factories by FactoryClass and type name, and enumerates classes
 * and types.
 */
namespace Rig.Interop.Com;

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using UnmanagedType = System.Runtime.InteropServices.UnmanagedType;
using GuidAttribute = System.Runtime.InteropServices.GuidAttribute;

[ComImport, 
    Guid("bb53675b-e205-4a49-bf97-83848453d503"), 
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]

public interface IFactoryManager
{
    void registerFactory([In, MarshalAs(UnmanagedType.Interface)] IFactory factory);

    /// <summary>
    /// The two unregisterFactory overloads hold separate slots; with PreserveSig and a void return,
    /// a failure raises nothing.
    /// </summary>
    [PreserveSig]
    void unregisterFactory([In, MarshalAs(UnmanagedType.LPWStr)] string typeName);

    [PreserveSig]
    void unregisterFactory([In, MarshalAs(UnmanagedType.Interface)] IFactory factory);

    IFactory getFactory([In, MarshalAs(UnmanagedType.I4)] FactoryClass factoryClass, 
                        [In, MarshalAs(UnmanagedType.LPWStr)] string typeName);

    /// <summary>
    /// With no MarshalAs, the object return is marshalled as a VARIANT.
    /// </summary>
    object enumClasses();

    IStringIterator enumTypes([In, MarshalAs(UnmanagedType.I4)] FactoryClass factoryClass);          
}
