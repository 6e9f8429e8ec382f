/*
 * Declares native access to a resizable collection of unsigned 16-bit values.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Rig.Interop.Com
{
    /// <summary>
    /// collection based access to an IUShortProperty
    /// </summary>
    [ComImport, Guid("01217f04-6129-4445-82f7-e8fb225e2f7c"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IUShortCollectionAccessor
    {
        /// <summary>
        /// U4 marshals the count as unsigned 32-bit into a managed int, which holds the same bits.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.U4)]
        int getSize();

        [MethodImpl(MethodImplOptions.PreserveSig)]
        void setSize([In, MarshalAs(UnmanagedType.U4)] int size, [In] IntPtr tag);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        ushort getValue([In, MarshalAs(UnmanagedType.U4)] int index);

        /// <summary>
        /// Index and value go in by value, and the tag is forwarded as a raw pointer-sized value.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void setValue([In, MarshalAs(UnmanagedType.U4)] int index, [In]ushort value, [In] IntPtr tag);
    }

}
