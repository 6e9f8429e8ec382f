/*
 * Binds a native factory that returns an IStream for a given source or target IStream and returns
 * license information as untyped COM objects. getType and getClass come first, in IFactory's
 * order, which keeps the first vtable slots aligned.
 */
namespace Rig.Interop.Com;

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

using UnmanagedType = System.Runtime.InteropServices.UnmanagedType;
using GuidAttribute = System.Runtime.InteropServices.GuidAttribute;
using IStream = System.Runtime.InteropServices.ComTypes.IStream;

[ComImport, 
    Guid("1bcb83f3-e4ae-431b-8df7-2f3c78616d12"), 
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]

internal interface ICmlFactory
{
    [PreserveSig]
    IntPtr getType();

    [PreserveSig]
    [return: MarshalAs(UnmanagedType.I4)]
    FactoryClass getClass();

    [return: MarshalAs(UnmanagedType.Interface)]
    IStream createCryptoReader(
        [In, MarshalAs(UnmanagedType.Interface)] IStream sourceStream);

    [return: MarshalAs(UnmanagedType.Interface)]
    IStream createCryptoWriter(
        [In, MarshalAs(UnmanagedType.Interface)] IStream targetStream,
        [In, MarshalAs(UnmanagedType.I1)] bool useLargeBlock);

    /// <summary>
    /// forceLocal has no MarshalAs, so it goes out as the COM default VARIANT_BOOL, unlike the
    /// one-byte I1 of useLargeBlock.
    /// </summary>
    [return: MarshalAs(UnmanagedType.IUnknown)]
    object getLicenseInformation(UInt32 dongle, bool forceLocal);

    [return: MarshalAs(UnmanagedType.IUnknown)]
    object getApplicationLicenseInformation();
}
