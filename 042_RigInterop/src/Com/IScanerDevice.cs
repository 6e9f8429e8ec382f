/*
 * Defines scanner setting enums and the COM interface for a native scanner, which starts image
 * capture, reports data availability and formats as raw pointers, reads one side's image into an
 * IStream and refreshes a preview frame in place.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Rig.Interop.Com
{
    public enum ScanSide
    {
        kSideLeft = 0,
        kSideRight = 1,
        kSideBoth = 2,
        /// <summary>
        /// Aliases reuse the k-prefixed values, so Scanner equals kSideBoth (2) and either one
        /// passes the same I4 to readData.
        /// </summary>
        Left = kSideLeft,
        Right = kSideRight,
        Scanner = kSideBoth,
    };

    public enum Rotation
    {
        kRotateNone = 0,
        kRotate90CW = 1,
        kRotate180CW = 2,
        kRotate270CW = 3,
        None = kRotateNone,
        Clockwise90 = kRotate90CW,
        HalfTurn = kRotate180CW,
        Clockwise270 = kRotate270CW,
        ROTATION_0 = kRotateNone,
        ROTATION_90 = kRotate90CW,
        ROTATION_180 = kRotate180CW,
        ROTATION_270 = kRotate270CW
    };

    public enum MirrorMode
    {
        kMirrorNone = 0,
        kMirrorHorizontal = 1,
        kMirrorVertical = 2,
        None = kMirrorNone,
        LeftRight = kMirrorHorizontal,
        UpDown = kMirrorVertical,
        MIRRORMODE_NONE = kMirrorNone,
        MIRRORMODE_HORIZONTAL = kMirrorHorizontal,
        MIRRORMODE_VERTICAL = kMirrorVertical
    };

    public enum ScanResolution
    {
        kResolutionLow = 0,
        kResolutionMedium = 1,
        kResolutionHight = 2,
        Medium = kResolutionMedium
    };

    [Guid("67c36ec7-178b-4efc-9d0d-835b3faa4371")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IScanerDevice
    {
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I1)]
        bool hasData();

        void startImageCapture();

        /// <summary>
        /// Both format getters return unmanaged pointers that the caller must convert; no
        /// marshaling turns them into strings.
        /// </summary>
        [PreserveSig]
        IntPtr getImageFormat();

        [PreserveSig]
        IntPtr getMimeType();

        void readData([In][MarshalAs(UnmanagedType.Interface)] IStream pStream, [In][MarshalAs(UnmanagedType.I4)] ScanSide side);

        /// <summary>
        /// The FrameData is passed by reference in both directions, so the native side may read it
        /// and overwrite the caller's copy.
        /// </summary>
        void updatePreviewFrame([In][Out] ref FrameData data);
    }
}
