/*
 * Gets and sets a boolean on a native property.
 */
namespace Rig.Interop.Com;

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using UnmanagedType = System.Runtime.InteropServices.UnmanagedType;
using GuidAttribute = System.Runtime.InteropServices.GuidAttribute;

[ComImport, 
    Guid("b7491814-012d-4dc5-b0b3-8f8c0cfa94b3"), 
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]

public interface IBoolPropertyAccessor
{
    /// <summary>
    /// I1 maps to a one-byte native bool rather than the two-byte VARIANT_BOOL used by default.
    /// </summary>
    [PreserveSig]
    [return: MarshalAs(UnmanagedType.I1)]
    bool getValue();

    /// <summary>
    /// The value goes out in the same one-byte form.
    /// </summary>
    [PreserveSig]
    void setValue([In, MarshalAs(UnmanagedType.I1)] bool value, 
                  [In] IntPtr tag); 
}
