/*
 * Declares native access to a resizable collection of vec2 elements.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Rig.Interop.Com
{
    [ComImport, Guid("450701d5-6835-4c1d-9068-36979eb1633a"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVector2CollectionAccessor
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.U4)]
        int getSize();

        [MethodImpl(MethodImplOptions.PreserveSig)]
        void setSize([In, MarshalAs(UnmanagedType.U4)] int size, [In] IntPtr tag);

        /// <summary>
        /// Returns a pointer to the element in native storage instead of a marshaled vec2, so
        /// callers read the struct through it.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        IntPtr getValue([In, MarshalAs(UnmanagedType.U4)] int index);

        /// <summary>
        /// Passed by ref, so native code receives the element's address.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void setValue([In, MarshalAs(UnmanagedType.U4)] int index, [In] ref vec2 value, [In] IntPtr tag);
    }
}
