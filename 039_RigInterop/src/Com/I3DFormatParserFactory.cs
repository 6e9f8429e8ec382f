/*
 * Binds a native parser factory's vtable: identity queries that return raw pointers or enums, then
 * creation of readers, writers and settings objects. createSettings yields an IPropertyManager of
 * the kind that createReader and createWriter take. Slots follow declaration order, so members
 * must not be reordered or inserted.
 */
namespace Rig.Interop.Com;

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

using UnmanagedType = System.Runtime.InteropServices.UnmanagedType;
using GuidAttribute = System.Runtime.InteropServices.GuidAttribute;
using IStream = System.Runtime.InteropServices.ComTypes.IStream;

[ComImport, Guid("6da9104a-dcb7-4db3-90ea-2011587ed056"),
   InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]

internal interface I3DFormatParserFactory
{
    [PreserveSig]
    IntPtr getType();

    [PreserveSig]
    [return: MarshalAs(UnmanagedType.I4)]
    FactoryClass getClass();

    [PreserveSig]
    IntPtr getFormatName();

    [PreserveSig]
    IntPtr getFormatFileExtensions();

    [PreserveSig]
    [return: MarshalAs(UnmanagedType.I4)]
    ParserCaps getCaps();

    /// <summary>
    /// Without PreserveSig, a failing HRESULT is thrown as an exception and the native out value
    /// becomes the return value.
    /// </summary>
    I3DFormatReader createReader([In, MarshalAs(UnmanagedType.Interface)] IStream data,
                                 [In, MarshalAs(UnmanagedType.Interface)] IPropertyManager settings);
    I3DFormatWriter createWriter([In, MarshalAs(UnmanagedType.Interface)] IStream data, 
                                 [In, MarshalAs(UnmanagedType.Interface)] IPropertyManager settings);
    IPropertyManager createSettings();   
}
