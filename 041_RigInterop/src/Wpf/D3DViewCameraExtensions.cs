/*
 * Adds camera control to a D3DView by querying a native camera interface from its viewport on each
 * call. Every public method asks for the interface anew. Each one does nothing, or returns null or
 * false, when the view has no viewport or the interface is not obtained, so callers need not check
 * support first. Screen points and deltas are scaled from device-independent units to
 * render-target pixels through ToRenderTargetCoordinates before they reach native code, while the
 * zoom delta and view direction pass through unscaled.
 */
using System;
using System.Windows;

using Rig.Interop.Com;

namespace Rig.Interop.Wpf
{
    public static class D3DViewCameraExtensions
    {
        /// <summary>
        /// A COM interface imported by its identifier and called through IUnknown. With ComImport,
        /// the declaration order of the methods defines their vtable slots, so the methods must
        /// keep this order and these signatures.
        /// </summary>
        [System.Runtime.InteropServices.ComImport]
        [System.Runtime.InteropServices.Guid("a8b66660-8e2a-4e64-bf6a-c2fc41a16d5f")]
        [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
        interface ICameraControl
        {
            /// <summary>
            /// PreserveSig makes each method call its native slot directly with the declared return
            /// type, with no HRESULT-to-exception translation.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            void setCurrentScreenPosition(
                [System.Runtime.InteropServices.In] float x,
                [System.Runtime.InteropServices.In] float y);

            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            void invalidateCurrentScreenPosition();

            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            void scroll(
                [System.Runtime.InteropServices.In] float x,
                [System.Runtime.InteropServices.In] float y);

            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            void scrollRelative(
                [System.Runtime.InteropServices.In] float dx,
                [System.Runtime.InteropServices.In] float dy);

            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            void rotate(
                [System.Runtime.InteropServices.In] float x,
                [System.Runtime.InteropServices.In] float y);

            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            void zoomRelative(
                [System.Runtime.InteropServices.In] float delta);

            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            void zoomToFit();

            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            void snapToNearestAxis();

            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            void setViewDirection(
                [System.Runtime.InteropServices.In] ViewDirection direction);

            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            ViewDirection getViewDirection();

            /// <summary>
            /// The native result is a one-byte boolean, marshaled through I1, and pickRay is filled
            /// in place through the ref.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
            bool getPickRay(
                [System.Runtime.InteropServices.In] float x,
                [System.Runtime.InteropServices.In] float y,
                [System.Runtime.InteropServices.In] ref ray pickRay);
        }

        /// <summary>
        /// True only when the view has a viewport and the camera interface is obtained from it.
        /// </summary>
        public static bool IsCameraExtensionSupported(this D3DView view)
        {
            return GetCameraBehavior(view) != null;
        }

        /// <summary>Set camera to standard view.</summary>
        public static void ApplyStandardView(this D3DView view)
        {
            // The top direction is set before fitting the scene; both calls are skipped when no
            // camera interface is available.
            var camera = GetCameraBehavior(view);
            camera?.setViewDirection(ViewDirection.kViewTop);
            camera?.zoomToFit();
        }

        /// <summary>Set the screen position for panning the view</summary>
        /// <param name="pt">Mouse position relative to the view</param>
        public static void SetScreenPosition(this D3DView view, Point pt)
        {
            var camera = GetCameraBehavior(view);
            if(camera != null)
            {
                // The point is converted to pixels before it is narrowed to float, e.g. (200, 100)
                // at a 1.5 scale becomes (300, 150).
                pt = view.ToRenderTargetCoordinates(pt.X, pt.Y);
                camera.setCurrentScreenPosition((float)pt.X, (float)pt.Y);
            }
        }

        /// <summary>Reset the screen position as the base of panning</summary>
        public static void ResetScreenPosition(this D3DView view)
        {
            var camera = GetCameraBehavior(view);
            camera?.invalidateCurrentScreenPosition();
        }

        /// <summary>Scroll from the screen point recorded by a SetScreenPosition() call</summary>
        /// <param name="pt">Mouse position relative to the view</param>
        public static void Scroll(this D3DView view, Point pt)
        {
            var camera = GetCameraBehavior(view);
            if(camera != null)
            {
                pt = view.ToRenderTargetCoordinates(pt.X, pt.Y);
                camera.scroll((float)pt.X, (float)pt.Y);
            }
        }

        /// <summary>Scroll relative to the current position</summary>
        public static void ScrollRelative(this D3DView view, Vector delta)
        {
            var camera = GetCameraBehavior(view);
            if(camera != null)
            {
                // The conversion is a plain per-axis multiply, so it scales a delta vector just as
                // it scales a point.
                var pt = view.ToRenderTargetCoordinates(delta.X, delta.Y);
                camera.scrollRelative((float)pt.X, (float)pt.Y);
            }
        }

        /// <summary>Rotate the camera from the previous screen position recorded by a SetScreenPosition() call</summary>
        /// <param name="pt">Mouse position relative to the view</param>
        public static void Rotate(this D3DView view, Point pt)
        {
            var camera = GetCameraBehavior(view);
            if(camera != null)
            {
                pt = view.ToRenderTargetCoordinates(pt.X, pt.Y);
                camera.rotate((float)pt.X, (float)pt.Y);
            }
        }

        /// <summary>Zoom by a delta</summary>
        public static void ZoomRelative(this D3DView view, double delta)
        {
            var camera = GetCameraBehavior(view);
            // The delta is passed unscaled and only narrowed to float.
            camera?.zoomRelative((float)delta);
        }

        /// <summary>Set the camera to a specific direction</summary>
        public static void SetViewDirection(this D3DView view, ViewDirection direction)
        {
            var camera = GetCameraBehavior(view);
            camera?.setViewDirection(direction);
        }

        /// <summary>Zoom to the bounding box of the scene</summary>
        public static void ZoomToFit(this D3DView view)
        {
            var camera = GetCameraBehavior(view);
            camera?.zoomToFit();
        }

        /// <summary>Zoom to the bounding box of the scene</summary>
        internal static void ZoomToFit(this Viewport view)
        {
            var camera = GetCameraBehavior(view);
            camera?.zoomToFit();
        }

        /// <summary>
        /// Get position and direction of the mouse ray
        /// </summary>
        /// <param name="pt">Mouse position relative to the view</param>
        /// <returns>The mouse ray; or null if the camera extensions are not supported</returns>
        public static PickRay GetPickRay(this D3DView view, Point pt)
        {
            var camera = GetCameraBehavior(view);
            if (camera == null)
                return null;

            pt = view.ToRenderTargetCoordinates(pt.X, pt.Y);
            // A default ray is filled by the native call. A false result yields null, as does a
            // missing interface.
            ray result = new ray();
            if (!camera.getPickRay((float)pt.X, (float)pt.Y, ref result))
            {
                return null;
            }

            return result.ToPickRay();
        }

        /// <summary>
        /// A null view, or a view without a viewport, yields null.
        /// </summary>
        static ICameraControl GetCameraBehavior(D3DView view)
        {
            return GetCameraBehavior(view?.Viewport);
        }

        static ICameraControl GetCameraBehavior(Viewport viewport)
        {
            // Null when there is no viewport; callers treat a null interface as unsupported.
            return viewport?.GetComInterface<ICameraControl>();
        }
    }
}
