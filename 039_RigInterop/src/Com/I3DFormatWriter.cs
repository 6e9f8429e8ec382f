/*
 * Binds the writer returned by createWriter; write passes its object as an IUnknown pointer, and
 * failing HRESULTs from either member are thrown as exceptions.
 */
namespace Rig.Interop.Com;

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using UnmanagedType = System.Runtime.InteropServices.UnmanagedType;
using GuidAttribute = System.Runtime.InteropServices.GuidAttribute;

[ComImport,
    Guid("4087893a-2d55-464a-ab01-fe7ee5d40f33"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]

public interface I3DFormatWriter
{
    void write([In, MarshalAs(UnmanagedType.Interface)] object data);
    void finalize();
}
