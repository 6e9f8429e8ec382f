/*
 * Declares native access to a resizable collection of vec3 elements, with the same method layout
 * as the vec2 accessor.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Rig.Interop.Com
{
    [ComImport, Guid("b64819c7-bfea-4872-84ca-196fef8f0264"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVector3CollectionAccessor
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.U4)]
        int getSize();

        [MethodImpl(MethodImplOptions.PreserveSig)]
        void setSize([In, MarshalAs(UnmanagedType.U4)] int size, [In] IntPtr tag);

        /// <summary>
        /// Yields a pointer into native storage, not a marshaled vec3.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        IntPtr getValue([In, MarshalAs(UnmanagedType.U4)] int index);

        /// <summary>
        /// The ref parameter hands native code the address of the caller's vec3, and [In] marks it
        /// as input only.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void setValue([In, MarshalAs(UnmanagedType.U4)] int index, [In] ref vec3 value, [In] IntPtr tag);
    }
}
