/*
 * Declares the native camera interface used to move, rotate, zoom and orient a view and to build
 * pick rays from screen points. Its members are bound by position in the native vtable, so their
 * order must stay as declared.
 */
using System.Runtime.InteropServices;

namespace Rig.Interop.Com
{
    [Guid("a8b66660-8e2a-4e64-bf6a-c2fc41a16d5f")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    internal interface ICameraControl
    {
        [PreserveSig]
        void setCurrentScreenPosition([In] float x, [In] float y);

        [PreserveSig]
        void invalidateCurrentScreenPosition();

        [PreserveSig]
        void scroll([In] float x, [In] float y);

        [PreserveSig]
        void scrollRelative([In] float dx, [In] float dy);

        [PreserveSig]
        void rotate([In] float x, [In] float y);

        [PreserveSig]
        void zoomRelative([In] float delta);

        [PreserveSig]
        void zoomToFit();

        [PreserveSig]
        void snapToNearestAxis();

        [PreserveSig]
        void setViewDirection([In] ViewDirection direction);

        [PreserveSig]
        ViewDirection getViewDirection();

        /// <summary>
        /// Marshals the result as a one-byte bool rather than the four-byte Win32 BOOL default.
        /// </summary>
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I1)]
        bool getPickRay([In] float x, [In] float y, [In] ref ray pickRay);

    }

}
