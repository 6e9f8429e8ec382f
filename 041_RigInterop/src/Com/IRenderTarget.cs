/*
 * Declares the render target interface for reading size and validity, filling frame statistics,
 * resizing and rendering.
 */
using System;
using System.Runtime.InteropServices;

namespace Rig.Interop.Com
{
    [Guid("d471deb3-bb53-46db-8173-4c73d184ce49")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    internal interface IRenderTarget
    {
        [PreserveSig]
        uint getWidth();

        [PreserveSig]
        uint getHeight();

        /// <summary>
        /// Returns a one-byte bool rather than a four-byte BOOL.
        /// </summary>
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I1)]
        bool isValid();

        [PreserveSig]
        void getStatistics(ref FrameStatistics stats);

        /// <summary>
        /// Width and height are marshaled as 32-bit unsigned values.
        /// </summary>
        [PreserveSig]
        void resize(
            [In, MarshalAs(UnmanagedType.U4)] uint width,
            [In, MarshalAs(UnmanagedType.U4)] uint height);

        [PreserveSig]
        void render();
    }

}
