/*
 * Declares a COM iterator over foot shapes, walked by reset, isDone, get and next.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Rig.Interop.Com
{
    [ComImport, Guid("d8cb6d81-cd8b-47a4-bf8d-d0cb5de11aa5"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IFootShapeIterator
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void next();

        [MethodImpl(MethodImplOptions.PreserveSig)]
        void reset();

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int getSize();

        [MethodImpl(MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.I1)]
        bool isDone();

        /// <summary>
        /// Without PreserveSig, a failure HRESULT from get throws an exception instead of returning
        /// a value.
        /// </summary>
        IFootShape get();
    }
}
