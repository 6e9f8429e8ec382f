/*
 * Declares native access to a resizable collection of unsigned 64-bit values by size and index.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Rig.Interop.Com
{
    /// <summary>
    /// Method order fixes the COM vtable slots, so members must not be reordered or inserted
    /// between.
    /// </summary>
    [ComImport, Guid("413fa4f5-30fb-4e97-a9b9-2f326de781c2"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IULongCollectionAccessor
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.U4)]
        int getSize();

        [MethodImpl(MethodImplOptions.PreserveSig)]
        void setSize([In, MarshalAs(UnmanagedType.U4)] int size, [In] IntPtr tag);

        /// <summary>
        /// Returns the element by value.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        ulong getValue([In, MarshalAs(UnmanagedType.U4)] int index);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        void setValue([In, MarshalAs(UnmanagedType.U4)] int index, [In] ulong value, [In] IntPtr tag);
    }
}
