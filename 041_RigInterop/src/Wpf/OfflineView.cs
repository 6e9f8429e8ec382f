/*
 * Renders a RigObject off screen into an image stream, using a preview viewport that is created on
 * first use and reused after that. CreateImage checks its arguments and works out the pixel size,
 * either from the model's modelling space or from ViewSize. It then copies the presentation
 * properties into the viewport, binds the model, renders, saves the screenshot and always unbinds
 * the model again. The viewport is dropped on Dispose or when the render manager reports that it
 * is no longer available. The next CreateImage call then builds a new one.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using Rig.Interop.Core;
using Rig.Interop.Core.Geometry;

namespace Rig.Interop.Wpf
{
    public sealed class OfflineView : IDisposable
    {
        /// <summary>
        /// The number of millimetres in an inch. It converts modelling-space extents to inches
        /// before dpi is applied.
        /// </summary>
        private const double kInchFactor = 25.4;

        private Viewport m_viewport;

        public enum ImageSizeSource
        {
            DeriveFromModel,
            ViewSize,
            /// <summary>
            /// This is an alias with the same underlying value as DeriveFromModel, so both names
            /// choose the model-based size.
            /// </summary>
            PageSizeInPixels = DeriveFromModel,
        }

        public Color BackgroundColor
        {
            get;
            set;
        } = Color.FromRgb(255, 255, 255);

        public Color GridColor
        {
            get;
            set;
        } = Color.FromRgb(0, 0, 0);

        public bool ShowAxis
        {
            get;
            set;
        } = true;

        public bool ShowGrid
        {
            get;
            set;
        } = true;

        public double GridStep
        {
            get;
            set;
        } = 25;

        public bool ShowControls
        {
            get;
            set;
        } = false;

        public bool EnableVignetting
        {
            get;
            set;
        } = false;

        public ImageSizeSource SizeSource
        {
            get;
            set;
        } = ImageSizeSource.DeriveFromModel;

        public Size ViewSize
        {
            get;
            set;
        } = Size.Empty;

        public bool ZoomToFit
        {
            get;
            set;
        }

        /// <summary>
        /// Worked size example: for a model 254 units wide, with scale 2 and dpi 96, the width is
        /// 254 / 25.4 * 2 * 96 = 1920 pixels. The return value is the size that was used for
        /// rendering.
        /// </summary>
        public Size CreateImage(RigObject model, double dpi, double scale, Stream image, ImageFormat format)
        {
            if (model == null)
            {
                throw new System.ArgumentNullException("model");
            }

            if (image == null)
            {
                throw new System.ArgumentNullException("image");
            }

            if (0 >= dpi)
            {
                throw new System.ArgumentOutOfRangeException("dpi");
            }

            if (0 >= scale)
            {
                throw new System.ArgumentOutOfRangeException("scale");
            }

            // ViewSize mode is refused while ViewSize still has its default value of Size.Empty.
            if ((SizeSource == ImageSizeSource.ViewSize) && (ViewSize == Size.Empty))
            {
                throw new InvalidOperationException("invalid ViewSize");
            }

            var size = new Size();
            if (SizeSource == ImageSizeSource.DeriveFromModel)
            {
                var vt = RigObjectExtensions.GetVisualTreeFromObject(model);
                if (vt != null)
                {
                    var rect = (vt.GetModelingSpace()).AsRect3D();

                    size.Width = rect.SizeX / kInchFactor * scale * dpi;
                    size.Height = rect.SizeY / kInchFactor * scale * dpi;
                }
                else
                {
                    // If the model has no visual tree, the size becomes Size.Empty and is still
                    // passed on to rendering below.
                    size = Size.Empty;
                }
            }
            else
            {
                size = ViewSize;
            }

            try
            {
                // The viewport is created only once, with the first size. Later calls reuse it and
                // pass their own size to Render.
                if (m_viewport == null)
                {
                    this.Initialize(size);
                }

                // The properties are copied on every call, so changes made between calls take
                // effect on the next image.
                this.SyncProperties();

                m_viewport.BindVisualTree(model);
                
                if (ZoomToFit)
                {
                    m_viewport.ZoomToFit();
                }

                // ShowControls switches the whole group range from controller to gripper on or off
                // together.
                m_viewport.EnableRenderGroupRange(RenderGroup.kGroupController, RenderGroup.kGroupGripper, ShowControls);
               
                m_viewport.Render((int)size.Width, (int)size.Height);
                
                m_viewport.SaveScreenshot(format, image, (float)dpi);
            }
            finally
            {
                // The model is unbound even when rendering or saving throws, so the next call
                // starts with no leftover tree. The null check is needed because the viewport may
                // have been disposed during the call or may never have been created.
                m_viewport?.UnbindVisualTree(model);
            }

            return size;
        }

        /// <summary>
        /// This also removes the handler from the static ManagerStateChanged event. Without that,
        /// the event would keep this instance reachable.
        /// </summary>
        public void Dispose()
        {
            if (m_viewport != null)
            {
                RenderManager.ManagerStateChanged -= this.OnEngineStateChanged;
                m_viewport.UnbindAllVisualTrees();
                m_viewport.Dispose();
                m_viewport = null;
            }
        }

        private void Initialize(Size size)
        {
            m_viewport = ComObject.FromRCW<Viewport>(RenderManager.Current?.CreateViewObject("rigpr://class/preview", size));

            RenderManager.ManagerStateChanged += this.OnEngineStateChanged;
        }

        /// <summary>
        /// When the manager becomes unavailable, the viewport is disposed. Because m_viewport is
        /// then null, the next CreateImage call initialises a new one.
        /// </summary>
        private void OnEngineStateChanged(object sender, ManagerStateEventArgs e)
        {
            if (!e.ManagerAvalibale)
            {
                this.Dispose();
            }
        }

        private void SyncProperties()
        {
            using (var prop = m_viewport.CreatePropertyManager())
            {
                prop.Value("presenter/back_color", BackgroundColor);
                prop.Value("presenter/grid/color", GridColor);
                prop.Value("presenter/show_refaxis", ShowAxis);
                prop.Value("presenter/show_grid", ShowGrid);
                prop.Value("presenter/grid/step", GridStep);
                prop.Value("presenter/vignetting", EnableVignetting);
            }
        }
    }
}
