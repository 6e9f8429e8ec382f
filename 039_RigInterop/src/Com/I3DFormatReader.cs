/*
 * Binds the reader returned by createReader; Interface on an object parameter acts like IUnknown,
 * so read receives the object's IUnknown pointer.
 */
namespace Rig.Interop.Com;

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using UnmanagedType = System.Runtime.InteropServices.UnmanagedType;
using GuidAttribute = System.Runtime.InteropServices.GuidAttribute;

[ComImport, Guid("afb3c08e-6bf8-46aa-98f7-338df8de1201"),
   InterfaceType(ComInterfaceType.InterfaceIsIUnknown)] 

public interface I3DFormatReader
{
    void read([In, MarshalAs(UnmanagedType.Interface)] object data);
    void finalize();
}
