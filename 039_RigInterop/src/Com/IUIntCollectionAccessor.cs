/*
 * Declares native access to a resizable collection of unsigned 32-bit values, read and written by
 * index.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Rig.Interop.Com
{
    /// <summary>
    /// collection based access to an IUIntProperty
    /// </summary>
    [ComImport, Guid("f819a583-88d6-4515-ad1d-45c819c71c24"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IUIntCollectionAccessor
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.U4)]
        int getSize();

        /// <summary>
        /// The new size crosses the boundary as unsigned 32-bit, together with an opaque tag
        /// pointer passed through unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void setSize([In, MarshalAs(UnmanagedType.U4)] int size, [In] IntPtr tag);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint getValue([In, MarshalAs(UnmanagedType.U4)] int index);

        /// <summary>
        /// Index, value and tag are all passed by value.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void setValue([In, MarshalAs(UnmanagedType.U4)] int index, [In] uint value, [In] IntPtr tag);
    }
}
