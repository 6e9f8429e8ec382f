/*
 * Drives a native view through three COM interfaces, fetched with GetComInterface on each call.
 * IPresenter handles visual trees, render groups and post-processing; IRenderTarget resizes the
 * view and schedules frames; IOffscreenRenderTarget reads or saves the rendered buffer. IDs of
 * bound trees are kept in a managed list, so UnbindAllVisualTrees can release them without
 * querying the native side. Dispose asks the native object to destroy itself before ComObject
 * finishes cleanup.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using Rig.Interop.Com;
using Rig.Interop.Core;
using Rig.Interop.Core.Engine;
using Rig.Interop.Wpf;

namespace Rig.Interop
{
    internal class Viewport : ComObject
    {
        /// <summary>
        /// Records the ID of every tree passed to BindVisualTree, in bind order. A tree bound twice
        /// appears twice, and List.Remove in UnbindVisualTree drops only its first entry.
        /// </summary>
        readonly List<Guid> _boundVisualTrees = new List<Guid>();

        /// <summary>
        /// Reads and writes go straight to the native presenter on each access; nothing is cached
        /// here.
        /// </summary>
        public PostPorcessingOption ProcessingOptions
        {
            get
            {
                return GetComInterface<IPresenter>().GetPostProcessingOptions();
            }

            set
            {
                GetComInterface<IPresenter>().SetPostProcessingOptions(value);
            }
        }

        public void EnableRenderGroup(RenderGroup group, bool enable)
        {
            GetComInterface<IPresenter>().EnableRenderGroup(group, enable);
        }
        public void EnableRenderGroupRange(RenderGroup firstGroup, RenderGroup lastGroup, bool enable)
        {
            GetComInterface<IPresenter>().EnableRenderGroupRange(firstGroup, lastGroup, enable);
        }

        public bool IsRenderGroupEnabled(RenderGroup group)
        {
            return GetComInterface<IPresenter>().IsRenderGroupEnabled(group);
        }

        /// <summary>
        /// Schedules a frame to be rendered.
        /// </summary>
        public void Render()
        {
            GetComInterface<IRenderTarget>().Render();
        }

        /// <summary>
        /// Schedules a frame of a specific size to be rendered.
        /// </summary>
        public void Render(int width, int height)
        {
            IRenderTarget target = GetComInterface<IRenderTarget>();
            // Resize runs before Render so the scheduled frame uses the new size. The int
            // arguments are cast to uint, so callers pass non-negative sizes.
            target.Resize((uint)width, (uint)height);
            target.Render();
        }

        /// <summary>
        /// Gets a pointer to the viewports backbuffer.
        /// </summary>
        public IntPtr GetBackBuffer()
        {
            return GetComInterface<IOffscreenRenderTarget>().GetBuffer();
        }

        public void SaveScreenshot(ImageFormat imageFormat, System.IO.Stream image, float dpi)
        {
            // StreamAdaptor presents the managed Stream as the COM IStream that SaveBuffer
            // expects. Because SaveBuffer lacks PreserveSig, a failing HRESULT surfaces here as an
            // exception.
            GetComInterface<IOffscreenRenderTarget>().SaveBuffer(new StreamAdaptor(image), imageFormat, dpi);
        }

        public void BindVisualTree(object obj)
        {
            if(obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            // An object without a native visual tree yields null and ends in InvalidCastException,
            // so only recognised trees are recorded and bound.
            IVisualTree tree = RigObjectExtensions.GetVisualTreeFromObject(obj);
            if (tree != null)
            {
                _boundVisualTrees.Add(tree.GetObjectID());
                GetComInterface<IPresenter>().BindVisualTree(tree);
            }
            else
            {
                throw new InvalidCastException();
            }
        }

        public void UnbindVisualTree(object obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            // Guid.Empty means obj has no visual tree. Unlike BindVisualTree, that case returns
            // silently without touching the list or the presenter.
            Guid uid = RigObjectExtensions.GetVisualTreeIdFromObject(obj);
            if (!Guid.Empty.Equals(uid))
            {
                _boundVisualTrees.Remove(uid);
                GetComInterface<IPresenter>().UnbindVisualTree(ref uid);
            }
        }

        public void UnbindAllVisualTrees()
        {
            IPresenter viewport = GetComInterface<IPresenter>();
            // The foreach variable cannot be passed by ref, hence the copy into uid. The list is
            // cleared only after the loop, because changing a List during foreach throws.
            foreach(Guid id in _boundVisualTrees)
            {
                Guid uid = id;
                viewport.UnbindVisualTree(ref uid);
            }
            _boundVisualTrees.Clear();
        }

        /// <summary>
        /// Creates a new PropertyManager to operate on this viewport.
        /// </summary>
        /// <returns></returns>
        public PropertyManager CreatePropertyManager()
        {
            // Each call wraps this view's IPropertyManager in a new PropertyManager.
            return new PropertyManager(GetComInterface<IPropertyManager>());
        }

        #region ComObject Implementation
        protected override void Dispose(bool disposing)
        {
            if (!this.Disposed)
            {
                // DestroyObject runs only on the first Dispose and only when IObjectLifetime comes
                // back non-null; base.Dispose runs in every case.
                var life = GetComInterface<IObjectLifetime>();
                if (life != null)
                {
                    life.DestroyObject();
                }
            }

            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Methods of a ComImport interface must follow the native vtable order. Members this class
        /// never calls, such as GetWidth or GetStatistics, keep later slots aligned and must not be
        /// removed or reordered.
        /// </summary>
        [ComImport,
        Guid("D471DEB3-BB53-46DB-8173-4C73D184CE49"),
        InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IRenderTarget
        {
            /// <summary>
            /// With PreserveSig the native return value comes back directly instead of being
            /// treated as an HRESULT that throws on failure. Bool results are marshalled as one
            /// byte via I1.
            /// </summary>
            [PreserveSig]
            [MethodImpl(MethodImplOptions.PreserveSig)]
            UInt32 GetWidth();

            [PreserveSig]
            [MethodImpl(MethodImplOptions.PreserveSig)]
            UInt32 GetHeight();

            [PreserveSig]
            [MethodImpl(MethodImplOptions.PreserveSig)]
            [return: MarshalAs(UnmanagedType.I1)]
            bool IsValid();

            [PreserveSig]
            [MethodImpl(MethodImplOptions.PreserveSig)]
            void GetStatistics(ref FrameStatistics stats);

            [PreserveSig]
            [MethodImpl(MethodImplOptions.PreserveSig)]
            void Resize([In, MarshalAs(UnmanagedType.U4)] UInt32 width, [In, MarshalAs(UnmanagedType.U4)] UInt32 height);

            [PreserveSig]
            [MethodImpl(MethodImplOptions.PreserveSig)]
            void Render();
        }

        [ComImport,
        Guid("7d9966a4-28e5-481d-a403-c73dffd326c9"),
        InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IOffscreenRenderTarget
        {
            [PreserveSig]
            [MethodImpl(MethodImplOptions.PreserveSig)]
            IntPtr GetBuffer();

            void SaveBuffer([In, MarshalAs(UnmanagedType.Interface)]System.Runtime.InteropServices.ComTypes.IStream stream, [In] ImageFormat fmt, [In]float dpi);
        }

        /// <summary>
        /// The same vtable-order rule applies. BindVisualTree and GetVisualTree have no
        /// PreserveSig, so a failing HRESULT throws; the other members return their values
        /// directly.
        /// </summary>
        [ComImport,
        Guid("c885d1eb-d575-4782-8224-abcf9d476452"),
        InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IPresenter
        {
            void BindVisualTree([In] IVisualTree tree);

            [PreserveSig]
            void UnbindVisualTree([In] ref Guid uidTree);

            [PreserveSig]
            [return: MarshalAs(UnmanagedType.I1)]
            bool HasVisualTree([In] ref Guid uidTree);

            [return: MarshalAs(UnmanagedType.Interface)]
            IntPtr GetVisualTree([In] ref Guid uidTree);

            [PreserveSig]
            void EnableRenderGroup([In] RenderGroup group, [In, MarshalAs(UnmanagedType.U1)] bool enabled);

            [PreserveSig]
            void EnableRenderGroupRange([In] RenderGroup groupFrom, [In] RenderGroup groupTo, [In, MarshalAs(UnmanagedType.U1)] bool enabled);

            [PreserveSig]
            [return: MarshalAs(UnmanagedType.I1)]
            bool IsRenderGroupEnabled([In] RenderGroup group);

            [PreserveSig]
            void SetPostProcessingOptions([In, MarshalAs(UnmanagedType.U4)] PostPorcessingOption options);


            [PreserveSig]
            [return: MarshalAs(UnmanagedType.U4)]
            PostPorcessingOption GetPostProcessingOptions();

            [PreserveSig]
            [return: MarshalAs(UnmanagedType.I1)]
            bool NeedUpdate();

            [PreserveSig]
            [return: MarshalAs(UnmanagedType.I1)]
            void SelectColorTable([In, MarshalAs(UnmanagedType.Interface)] object colorTable);
        }
    }
}
