/*
 * Identifies an extension provider by Guid; a failing HRESULT from getProviderId is thrown,
 * otherwise the Guid comes back by value.
 */
namespace Rig.Interop.Com;

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using UnmanagedType = System.Runtime.InteropServices.UnmanagedType;
using GuidAttribute = System.Runtime.InteropServices.GuidAttribute;

[ComImport, 
    Guid("a62bb621-96d4-4518-a605-309819fd9924"), 
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]

public interface IExtensionProvider
{
    Guid getProviderId();
}
