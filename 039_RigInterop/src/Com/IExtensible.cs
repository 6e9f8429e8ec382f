/*
 * Registers and removes extension providers on a native object, by provider interface, by provider
 * Guid, or all at once.
 */
namespace Rig.Interop.Com;

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using GuidAttribute = System.Runtime.InteropServices.GuidAttribute;

[ComImport, 
    Guid("7b0678d1-757e-41dc-b456-44d5f5b5aac9"), 
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]

public interface IExtensible
{	
    [PreserveSig]
    void regsiterExtensions([In] IExtensionProvider provider);

    [PreserveSig]
    void unregisterExtensions([In] IExtensionProvider provider);

    /// <summary>
    /// Overloads still take separate vtable slots in declaration order, and the Guid is passed by
    /// address.
    /// </summary>
    [PreserveSig]
    void unregisterExtensions([In] ref Guid providerId);

    [PreserveSig]
    void unregisterAllExtensions();
}
