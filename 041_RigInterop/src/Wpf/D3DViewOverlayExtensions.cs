/*
 * Adds overlay loading and unloading to a D3DView through a private COM interface that the view's
 * viewport may or may not expose. Each public method first fetches that interface with
 * GetOverlayBehavior. When it is absent, the queries return false or 0 and UnloadOverlay does
 * nothing. Overlays live in numbered layers, and every overload without a layer argument uses
 * layer 0. To load an overlay, the factory builds settings and a parser from the stream, and the
 * parser is handed to the native side inside ExecuteRead. Both are disposed as soon as the load
 * call returns.
 */
using System;
using System.Runtime.InteropServices;
using Rig.Interop.Com;
using Rig.Interop.Core;

namespace Rig.Interop.Wpf
{
    public static class D3DViewOverlayExtensions
    {
        #region Com Interface
        /// <summary>
        /// The interface is declared as IUnknown-based, so the method order must match the native
        /// vtable slot by slot. Members marked PreserveSig return their value directly, while load
        /// and getCurrentParser turn a failing HRESULT into an exception.
        /// </summary>
        [ComImport]
        [Guid("5324eb87-f81b-417d-a0bd-1ced8fa5ec47")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IOverlayControl
        {
            void load([In] uint layer, [In, MarshalAs(UnmanagedType.Interface)] I2DFormatParser parser);
            [PreserveSig]
            void unload([In] uint layer);
            [PreserveSig]
            [return: MarshalAs(UnmanagedType.I1)]
            bool isLoaded([In] uint layer);
            I2DFormatParser getCurrentParser([In] uint layer);
            [PreserveSig]
            uint getLayerCount();
        }
        #endregion

        #region D3DView Extensions
        public static bool IsOverlayExtensionsSupported(this D3DView view)
        {
            return GetOverlayBehavior(view) != null;
        }

        public static bool LoadOverlay(this D3DView view, OverlayFactory factory, System.IO.Stream stream, ShapeDesign sideHint)
        {
            return LoadOverlay(view, 0, factory, stream, sideHint);
        }

        /// <summary>
        /// The support check comes before the argument checks. On a view without overlay support, a
        /// null factory or stream therefore returns false instead of throwing.
        /// </summary>
        public static bool LoadOverlay(this D3DView view, uint layer, OverlayFactory factory, System.IO.Stream stream, ShapeDesign sideHint)
        {
            var overlay = GetOverlayBehavior(view);
            if (overlay == null)
            {
                return false;
            }

            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }

            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            using (var settings = factory.CreateSettings(sideHint))
            using (var parser = factory.CreateInstance(stream, settings))
            {
                parser.ExecuteRead(p => overlay.load(layer, p));
            }

            return true;
        }

        public static void UnloadOverlay(this D3DView view)
        {
            view.UnloadOverlay(0);
        }

        public static void UnloadOverlay(this D3DView view, uint layer)
        {
            var overlay = GetOverlayBehavior(view);
            if (overlay != null)
            {
                overlay.unload(layer);
            }
        }

        public static bool IsOverlayLoaded(this D3DView view)
        {
            return IsOverlayLoaded(view, 0);
        }

        public static bool IsOverlayLoaded(this D3DView view, uint layer)
        {
            var overlay = GetOverlayBehavior(view);
            return overlay != null && overlay.isLoaded(layer);
        }

        public static uint GetOverlayLayerCount(this D3DView view)
        {
            var overlay = GetOverlayBehavior(view);
            return overlay == null ? 0 : overlay.getLayerCount();
        }
        #endregion

        #region Common Helper Methods

        /// <summary>
        /// A null view gives null, which every caller treats as "not supported".
        /// </summary>
        private static IOverlayControl GetOverlayBehavior(D3DView view)
        {
            if (view == null)
            {
                return null;
            }
            return view.Viewport.GetComInterface<IOverlayControl>();
        }
        #endregion
    }
}
