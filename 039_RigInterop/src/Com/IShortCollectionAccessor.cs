/*
 * Declares native access to a resizable collection of 16-bit signed values, using the size, index
 * and tag pattern shared by the other collection accessors here.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Rig.Interop.Core;

namespace Rig.Interop.Com
{
    /// <summary>
    /// collection based access to an IShortProperty
    /// </summary>
    [ComImport, Guid("6243df27-d107-45e7-9f5d-cbc9011374b9"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IShortCollectionAccessor
    {
        /// <summary>
        /// PreserveSig returns the native value directly instead of treating it as an HRESULT, and
        /// U4 carries the count as unsigned 32-bit.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.U4)]
        int getSize();

        [MethodImpl(MethodImplOptions.PreserveSig)]
        void setSize([In, MarshalAs(UnmanagedType.U4)] int size, [In] IntPtr tag);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        short getValue([In, MarshalAs(UnmanagedType.U4)] int index);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        void setValue([In, MarshalAs(UnmanagedType.U4)] int index, [In]short value, [In] IntPtr tag);
    }

}
