/*
 * Hosts a native viewport's Direct3D 9 surface inside WPF through a D3DImage, and draws a plain
 * background fill while no viewport exists. The viewport is created from RenderManager.Current
 * when the engine is available (on initialization, on load, or on an engine state change) and torn
 * down when the engine goes away. Creation copies every dependency property value into the
 * viewport; later changes are forwarded key by key through short-lived PropertyManager instances.
 * Arrange converts the control size to device pixels and rebinds the back buffer, and every
 * CompositionTarget.Rendering tick renders the viewport and marks the image dirty.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Input;
using System.IO;

namespace Rig.Interop.Wpf
{
    public class D3DView : FrameworkElement
    {
        /// <summary>
        /// Opaque gray that is both the BackgroundColor default and, through _backgroundBrush, the
        /// fill drawn while no viewport exists.
        /// </summary>
        static readonly Color kDefaultBackgroundColor = Color.FromArgb(255, 76, 76, 76);
        /// <summary>
        /// Default for GridColor; its alpha of 180 makes the grid colour partly transparent.
        /// </summary>
        static readonly Color kDefaultGridColor = Color.FromArgb(180, 79, 83, 86);

        /// <summary>
        /// Changing Scene tears down and recreates the viewport, because the scene kind only takes
        /// effect when CreateScene picks the view class topic. The trailing true marks the property
        /// as not animatable.
        /// </summary>
        public static readonly DependencyProperty SceneProperty = DependencyProperty.Register(
            "Scene",
            typeof(SceneType),
            typeof(D3DView),
            new FrameworkPropertyMetadata(
                SceneType.PreviewScene,
                FrameworkPropertyMetadataOptions.AffectsRender,
                OnSceneTypeChanged,
                null,
                true
            ));

        /// <summary>
        /// Holds any object. RigObject instances follow special binding rules in
        /// OnCurrentModelChanged and CreateScene, and every other non-null value is bound to the
        /// viewport's visual tree as is.
        /// </summary>
        public static readonly DependencyProperty CurrentModelProperty = DependencyProperty.Register(
            "CurrentModel",
            typeof(object),
            typeof(D3DView),
            new FrameworkPropertyMetadata(
                (object)null,
                FrameworkPropertyMetadataOptions.AffectsRender,
                OnCurrentModelChanged,
                null,
                true
            ));

        public static readonly DependencyProperty BackgroundColorProperty = DependencyProperty.Register(
            "BackgroundColor",
            typeof(Color),
            typeof(D3DView),
            new FrameworkPropertyMetadata(
                kDefaultBackgroundColor,
                OnBackgroundColorChanged
            ));

        /// <summary>
        /// The two stencil flags map to bits of Viewport.ProcessingOptions rather than to property
        /// keys, so their callbacks go through TogglePostProcessingOption.
        /// </summary>
        public static readonly DependencyProperty EnableDimStencilFxProperty = DependencyProperty.Register(
            "EnableDimStencilFx",
            typeof(bool),
            typeof(D3DView),
            new FrameworkPropertyMetadata(
                false,
                OnDimStencilFxChanged
            ));

        public static readonly DependencyProperty EnableMaskStencilFxProperty = DependencyProperty.Register(
            "EnableMaskStencilFx",
            typeof(bool),
            typeof(D3DView),
            new FrameworkPropertyMetadata(
                false,
                OnMaskStencilFxChanged
            ));

        /// <summary>
        /// This property and those below it are mirrored into presenter or camera keys of a
        /// PropertyManager; CreateScene lists the full key mapping.
        /// </summary>
        public static readonly DependencyProperty ShowReferenceAxisProperty = DependencyProperty.Register(
            "ShowReferenceAxis",
            typeof(bool),
            typeof(D3DView),
            new FrameworkPropertyMetadata(
                true,
                OnShowRefAxisChanged
            ));

        public static readonly DependencyProperty ShowGridProperty = DependencyProperty.Register(
            "ShowGrid",
            typeof(bool),
            typeof(D3DView),
            new FrameworkPropertyMetadata(
                false,
                OnShowGridChanged
            ));

        public static readonly DependencyProperty GridColorProperty = DependencyProperty.Register(
            "GridColor",
            typeof(Color),
            typeof(D3DView),
            new PropertyMetadata(
                kDefaultGridColor,
                OnGridColorChanged
            ));

        public static readonly DependencyProperty GridStepProperty = DependencyProperty.Register(
            "GridStep",
            typeof(double),
            typeof(D3DView),
            new FrameworkPropertyMetadata(
                25.0, 
                OnGridStepChanged
            ));

        public static readonly DependencyProperty MajorGridLineProperty = DependencyProperty.Register(
            "MajorGridLine",
            typeof(int),
            typeof(D3DView),
            new FrameworkPropertyMetadata(
                2, 
                OnMajorGridLineChanged
            ));

        public static readonly DependencyProperty EnableVignettingProperty = DependencyProperty.Register(
            "EnableVignetting",
            typeof(bool),
            typeof(D3DView),
            new FrameworkPropertyMetadata(
                false, 
                OnEnableVignettingChanged
            ));

        public static readonly DependencyProperty ZoomFactorProperty = DependencyProperty.Register(
            "ZoomFactor",
            typeof(double),
            typeof(D3DView),
            new PropertyMetadata(
                1.0,
                OnZoomFactorChanged
            ));

        /// <summary>
        /// Raised when the bound model changes and when a new viewport picks up the existing
        /// CurrentModel. It is raised even when a RigObject was skipped because it is not bound.
        /// </summary>
        public static readonly RoutedEvent ModelChangedEvent = EventManager.RegisterRoutedEvent(
            "ModelChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(D3DView)
        );

        /// <summary>
        /// Fill used by OnRender when there is no viewport; the BackgroundColor callback keeps it
        /// in step.
        /// </summary>
        readonly SolidColorBrush _backgroundBrush = new SolidColorBrush();
        /// <summary>
        /// Presents the viewport's back buffer. InternalBindOrResize sets its surface and
        /// DestroyScene clears it.
        /// </summary>
        readonly D3DImage _d3dImage = new D3DImage();
        /// <summary>
        /// Layout size in device-independent units, used as the drawing rectangle in OnRender.
        /// </summary>
        Rect _controlRect = new Rect(0, 0, 0, 0);
        /// <summary>
        /// The same area in device pixels, used as the render size and the dirty rectangle; a zero
        /// width or height suppresses rendering.
        /// </summary>
        Int32Rect _d3dRect = new Int32Rect(0, 0, 0, 0);

        /// <summary>
        /// True once a back buffer has been handed to _d3dImage. Per-frame dirty marking and the
        /// teardown in DestroyScene both depend on it.
        /// </summary>
        bool _bufferBound;
        /// <summary>
        /// Monitor DPI scale, refreshed on every arrange; it converts DIPs to render-target pixels
        /// and sets the screenshot resolution.
        /// </summary>
        DpiScale _dpiScale;

        Viewport _viewport;

        /// <summary>
        /// Used by the camera extensions to query camera interfaces; null while no scene exists.
        /// </summary>
        internal Viewport Viewport { get { return _viewport; } }
        /// <summary>
        /// Manager created with the viewport and kept for its lifetime; null before CreateScene and
        /// after DestroyScene.
        /// </summary>
        public PropertyManager Properties { get; private set; }

        public int MajorGridLine
        {
            get { return (int)GetValue(MajorGridLineProperty); }
            set { SetValue(MajorGridLineProperty, value); }
        }

        public double GridStep
        {
            get { return (double)GetValue(GridStepProperty); }
            set { SetValue(GridStepProperty, value); }
        }
        public Color GridColor
        {
            get { return (Color)GetValue(GridColorProperty); }
            set { SetValue(GridColorProperty, value); }
        }

        public bool ShowGrid
        {
            get { return (bool)GetValue(ShowGridProperty); }
            set { SetValue(ShowGridProperty, value); }
        }

        public bool ShowReferenceAxis
        {
            get { return (bool)GetValue(ShowReferenceAxisProperty); }
            set { SetValue(ShowReferenceAxisProperty, value); }
        }

        public bool EnableDimStencilFx
        {
            get { return (bool)GetValue(EnableDimStencilFxProperty); }
            set { SetValue(EnableDimStencilFxProperty, value); }
        }

        public bool EnableMaskStencilFx
        {
            get { return (bool)GetValue(EnableMaskStencilFxProperty); }
            set { SetValue(EnableMaskStencilFxProperty, value); }
        }

        public Color BackgroundColor
        {
            get { return (Color)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }

        public object CurrentModel
        {
            get { return GetValue(CurrentModelProperty); }
            set { SetValue(CurrentModelProperty, value); }
        }

        public SceneType Scene
        {
            get { return (SceneType)GetValue(SceneProperty); }
            set { SetValue(SceneProperty, value); }
        }

        public bool EnableVignetting
        {
            get { return (bool)GetValue(EnableVignettingProperty); }
            set { SetValue(EnableVignettingProperty, value); }
        }

        public double ZoomFactor
        {
            get { return (double)GetValue(ZoomFactorProperty); }
            set { SetValue(ZoomFactorProperty, value); }
        }

        public event RoutedEventHandler ModelChanged
        {
            add { AddHandler(ModelChangedEvent, value); }
            remove { RemoveHandler(ModelChangedEvent, value); }
        }

        public D3DView() : base()
        {
            // UpdateBackBufferSize reads the scale again, so this value only serves until the
            // first arrange.
            _dpiScale = VisualTreeHelper.GetDpi(this);

            // Subscribed here and again in OnLoaded. OnLoaded removes before adding, so the
            // handler is never attached twice.
            CompositionTarget.Rendering += OnCompositionTargetRendering;
            // A default value raises no change callback, so the fallback brush is seeded here by
            // hand.
            _backgroundBrush.Color = BackgroundColor;
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding leaves exactly one subscription, whether or not the
            // constructor or OnInitialized already attached these handlers.
            CompositionTarget.Rendering -= OnCompositionTargetRendering;
            CompositionTarget.Rendering += OnCompositionTargetRendering;
            RenderManager.ManagerStateChanged -= OnEngineStateChanged;
            RenderManager.ManagerStateChanged += OnEngineStateChanged;

            // The viewport outlives an unload, so the scene only follows an engine change missed
            // meanwhile.
            if (_viewport == null && RenderManager.Current != null)
                CreateScene();
            else if (_viewport != null && RenderManager.Current == null)
                DestroyScene();
        }

        void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Only the event subscriptions are dropped; the viewport and its back buffer stay
            // alive until DestroyScene runs.
            CompositionTarget.Rendering -= OnCompositionTargetRendering;
            RenderManager.ManagerStateChanged -= OnEngineStateChanged;
        }

        void OnFrontBufferAvailableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only a regained front buffer triggers a redraw; losing it needs no action here.
            if (_d3dImage.IsFrontBufferAvailable)
            {
                InvalidateVisual();
            }
        }

        void OnEngineStateChanged(object sender, ManagerStateEventArgs args)
        {
            // The engine coming or going creates or destroys the whole scene, including its back
            // buffer and property manager.
            if (args.ManagerAvalibale)
                CreateScene();
            else
                DestroyScene();
        }

        void OnCompositionTargetRendering(object sender, EventArgs e)
        {
            // Runs on every WPF frame; a hidden or disabled view skips rendering altogether.
            if (Visibility != Visibility.Visible || !IsEnabled)
                return;

            // There are no pixels to render before the first non-empty arrange, and no target to
            // render without a viewport.
            if ((_d3dRect.Width == 0) || (_d3dRect.Height == 0) || (_viewport == null))
                return;

            // The viewport renders every frame. Marking the full rectangle dirty under the lock is
            // what makes WPF pick up the new surface contents, so that step waits until a back
            // buffer is bound.
            _viewport.Render();

            if (_bufferBound)
            {
                _d3dImage.Lock();
                {
                    _d3dImage.AddDirtyRect(_d3dRect);
                }
                _d3dImage.Unlock();
            }
        }

        public bool Update()
        {
            // False tells the caller that nothing happened because no scene exists. Otherwise the
            // back buffer is re-rendered and re-set at the current pixel size.
            if (_viewport == null)
                return false;

            InternalBindOrResize();
            return true;
        }

        public void EnableRenderGroup(RenderGroup group, bool enable)
        {
            if (_viewport != null)
            {
                _viewport.EnableRenderGroup(group, enable);
                // Re-rendering at once shows the group change without waiting for the next frame.
                Update();
            }
        }

        public void EnableRenderGroup(RenderGroup groupMin, RenderGroup groupMax, bool enable)
        {
            if (_viewport != null)
            {
                _viewport.EnableRenderGroupRange(groupMin, groupMax, enable);
                Update();
            }
        }

        public bool IsRenderGroupEnabled(RenderGroup group)
        {
            // Returns false rather than throwing when no scene exists.
            return (_viewport != null) && _viewport.IsRenderGroupEnabled(group);
        }

        public void SaveScreenshot(ImageFormat format, Stream image)
        {
            if (image == null) { throw new ArgumentNullException("image"); }
            if (_viewport == null) { throw new InvalidOperationException("Viewport not attached"); }

            // Renders first so the capture reflects the current state rather than the last frame.
            _viewport.Render();
            // The DPI passed is 96 times the larger axis scale, e.g. 96 × 1.5 = 144 at 150%
            // scaling.
            _viewport.SaveScreenshot(format, image, 96f * (float)Math.Max(_dpiScale.DpiScaleX, _dpiScale.DpiScaleY));
        }

        protected override void OnInitialized(EventArgs e)
        {
            // These subscriptions exist before the first load, and OnLoaded later re-subscribes
            // without duplicating them. Creating the scene here lets OnLoaded find the viewport
            // already in place.
            RenderManager.ManagerStateChanged += OnEngineStateChanged;
            _d3dImage.IsFrontBufferAvailableChanged += OnFrontBufferAvailableChanged;

            if (RenderManager.Current != null)
                CreateScene();

            base.OnInitialized(e);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // The view takes the whole size it is given, and each arrange resizes the back buffer
            // to match.
            UpdateBackBufferSize(finalSize);
            return finalSize;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // With a viewport the D3DImage is drawn, even before a back buffer is bound; otherwise
            // the background brush fills the same rectangle.
            if (_viewport != null)
            {
                drawingContext.DrawImage(_d3dImage, _controlRect);
            }
            else
            {
                drawingContext.DrawRectangle(_backgroundBrush, null, _controlRect);
            }
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);

            // A click gives the view keyboard focus so key input reaches it; nothing happens if it
            // cannot take focus or already has it.
            if (!Focusable || IsFocused)
                return;

            if (!ReferenceEquals(this, Keyboard.FocusedElement))
            {
                this.Focus();
            }
        }

        internal Point ToRenderTargetCoordinates(double x, double y)
        {
            // Scales DIPs to device pixels per axis, e.g. (100, 50) at a 1.25 scale gives (125,
            // 62.5).
            return new Point(x * _dpiScale.DpiScaleX, y * _dpiScale.DpiScaleY);
        }

        void UpdateBackBufferSize(Size controlSize)
        {
            _dpiScale = VisualTreeHelper.GetDpi(this);

            _controlRect.Size = controlSize;

            // Pixel sizes are truncated, e.g. 101 DIPs at 1.25 give 126.25, stored as 126.
            _d3dRect.Width  = (int)(controlSize.Width  * _dpiScale.DpiScaleX);
            _d3dRect.Height = (int)(controlSize.Height * _dpiScale.DpiScaleY);

            // Without a viewport only the sizes are stored; CreateScene binds the buffer later if
            // they are non-zero.
            if (_viewport != null)
                InternalBindOrResize();
        }

        public void AddModelController(Core.Model.ModelController controller)
        {
            if (controller == null) { throw new ArgumentNullException("controller"); }
            // Adding needs a live viewport and throws without one, while removal below is silently
            // skipped when there is no viewport.
            if (_viewport == null) { throw new InvalidOperationException("Viewport is not attached."); }

            _viewport.BindVisualTree(controller);
        }

        public void RemoveModelController(Core.Model.ModelController controller)
        {
            if (controller == null) { throw new ArgumentNullException("controller"); }
            _viewport?.UnbindVisualTree(controller);
        }

        void CreateScene()
        {
            string topic;
            // Only the two listed scene kinds map to a view class topic; any other value throws
            // before a viewport is created.
            switch (Scene)
            {
                case SceneType.PreviewScene:
                    topic = "rigpr://class/preview";
                    break;
                case SceneType.ModellerScene:
                    topic = "rigpr://class/modeler";
                    break;
                default:
                    throw new ArgumentException("Invalid Scene type");
            }

            // The initial size is passed in DIPs from ActualWidth and ActualHeight;
            // InternalBindOrResize applies the pixel size afterwards.
            _viewport = Core.ComObject.FromRCW<Viewport>(RenderManager.Current.CreateViewObject(topic, new Size(ActualWidth, ActualHeight)));
            Properties = _viewport.CreatePropertyManager();
            // Property callbacks drop changes made while no viewport existed, so every current
            // value is copied into the new viewport here.
            Properties.Value("presenter/back_color", BackgroundColor);
            Properties.Value("presenter/grid/color", GridColor);
            Properties.Value("presenter/show_refaxis", ShowReferenceAxis);
            Properties.Value("presenter/show_grid", ShowGrid);
            Properties.Value("presenter/grid/step", GridStep);
            Properties.Value("presenter/grid/major_lines", MajorGridLine);
            Properties.Value("presenter/vignetting", EnableVignetting);
            Properties.Value("camera/zoom", ZoomFactor);

            if (CurrentModel != null)
            {
                // A RigObject is bound only when its IsBound is true, and any other model always;
                // ModelChanged is raised in both cases.
                var rigModel = CurrentModel as RigObject;
                if (rigModel == null || rigModel.IsBound)
                    _viewport.BindVisualTree(CurrentModel);
                this.RaiseEvent(new RoutedEventArgs(ModelChangedEvent, this));
            }

            // The viewport is new, so enabled options only need to be added, never cleared.
            if (EnableDimStencilFx)
                _viewport.ProcessingOptions |= PostPorcessingOption.kPProcessingDimStencilFx;

            if (EnableMaskStencilFx)
                _viewport.ProcessingOptions |= PostPorcessingOption.kPProcessingMaskStencilFx;

            // The back buffer can only be bound once arrange has produced a non-empty pixel size;
            // otherwise the next arrange binds it.
            if ((_d3dRect.Width != 0) && (_d3dRect.Height != 0))
                InternalBindOrResize();

            InvalidateVisual();
        }

        void DestroyScene()
        {
            // The back buffer is detached from _d3dImage before the viewport is disposed below, so
            // the image no longer refers to its surface.
            if (_bufferBound)
            {
                _d3dImage.Lock();
                _d3dImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, IntPtr.Zero, true);
                _d3dImage.Unlock();
                _bufferBound = false;
            }

            (Properties as InteropObject)?.Dispose();
            Properties = null;

            // Visual trees are unbound before disposal. With _viewport reset to null, the view
            // returns to its no-scene state and OnRender falls back to the brush.
            _viewport?.UnbindAllVisualTrees();
            _viewport?.Dispose();
            _viewport = null;
        }

        /// <summary>
        /// Returns the view only when it is initialized, an engine exists and, if checkScene is
        /// set, a viewport exists. A null result makes the callers ignore the change, which
        /// CreateScene later picks up from the current values.
        /// </summary>
        private static D3DView GetPropertyTarget(DependencyObject d, bool checkScene)
        {
            var view = d as D3DView;

            if (view == null)
                return null;

            if (!view.IsInitialized || RenderManager.Current == null)
                return null;

            if (checkScene && view._viewport == null)
                return null;

            return view;
        }

        private static void OnSceneTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = GetPropertyTarget(d, false);
            if ((view == null) || (RenderManager.Current == null))
                return;

            if (e.OldValue == e.NewValue)
                return;

            // Recreating the scene is the only way to switch scene kind; the current Scene value
            // picks the new topic.
            view.DestroyScene();
            view.CreateScene();
        }

        private static void OnCurrentModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = GetPropertyTarget(d, true);
            if (view == null)
                return;

            // The old model is unbound even if it was a RigObject that was never bound.
            if (e.OldValue != null)
                view._viewport.UnbindVisualTree(e.OldValue);

            var rigObject = e.NewValue as RigObject;
            if (rigObject != null)
            {
                // RigObject - Maintain proper ownership
                if (rigObject.IsBound)
                {
                        view._viewport.BindVisualTree(e.NewValue);
                }
            }
            else if (e.NewValue != null)
            {
                view._viewport.BindVisualTree(e.NewValue);
            }

            view.RaiseEvent(new RoutedEventArgs(ModelChangedEvent, view));
            view.InvalidateVisual();
        }

        private static void OnBackgroundColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // The brush is updated for any D3DView, with or without a viewport, so the fallback
            // fill follows the colour at once.
            var owner = obj as D3DView;
            if (owner != null)
            {
                owner._backgroundBrush.Color = (Color)args.NewValue;
                owner.InvalidateVisual();
            }

            var view = GetPropertyTarget(obj, true);
            if (view == null)
                return;

            var color = (Color) args.NewValue;
            // Each write goes through a short-lived PropertyManager that is disposed right after,
            // not through the long-lived Properties instance.
            using (PropertyManager properties = view._viewport.CreatePropertyManager())
            {
                properties.Value("presenter/back_color", color);
            }
            view._backgroundBrush.Color = color;
            view.InvalidateVisual();
        }

        private static void OnDimStencilFxChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // The new flag value is applied at once if a viewport exists; otherwise CreateScene
            // applies it when the scene is built.
            TogglePostProcessingOption(obj, PostPorcessingOption.kPProcessingDimStencilFx, (bool)args.NewValue);
        }

        private static void OnMaskStencilFxChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            TogglePostProcessingOption(obj, PostPorcessingOption.kPProcessingMaskStencilFx, (bool)args.NewValue);
        }

        /// <summary>
        /// This and the callbacks below follow the same pattern: forward the new value to its key
        /// when a viewport exists, otherwise leave it for CreateScene.
        /// </summary>
        private static void OnShowRefAxisChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = GetPropertyTarget(d, true);
            if(view != null)
            {
                using (PropertyManager properties = view._viewport.CreatePropertyManager())
                {
                    properties.Value("presenter/show_refaxis", (bool)e.NewValue);
                }
            }
        }

        private static void OnShowGridChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = GetPropertyTarget(d, true);
            if(view != null)
            {
                using (PropertyManager properties = view._viewport.CreatePropertyManager())
                {
                    properties.Value("presenter/show_grid", (bool)e.NewValue);
                }
            }
        }

        private static void OnGridColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = GetPropertyTarget(d, true);
            if (view != null)
            {
                using (PropertyManager properties = view._viewport.CreatePropertyManager())
                {
                    properties.Value("presenter/grid/color", (Color)e.NewValue);
                }
            }
        }

        private static void OnGridStepChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = GetPropertyTarget(d, true);
            if (view != null)
            {
                using (PropertyManager properties = view._viewport.CreatePropertyManager())
                {
                    properties.Value("presenter/grid/step", (double)e.NewValue);
                }
            }
        }

        private static void OnMajorGridLineChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = GetPropertyTarget(d, true);
            if (view != null)
            {
                using (PropertyManager properties = view._viewport.CreatePropertyManager())
                {
                    properties.Value("presenter/grid/major_lines", (int)e.NewValue);
                }
            }
        }

        private static void OnEnableVignettingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = GetPropertyTarget(d, true);
            if (view != null)
            {
                using (PropertyManager properties = view._viewport.CreatePropertyManager())
                {
                    properties.Value("presenter/vignetting", (bool)e.NewValue);
                }
            }
        }

        private static void OnZoomFactorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = GetPropertyTarget(d, true);
            if (view != null)
            {
                using (PropertyManager properties = view._viewport.CreatePropertyManager())
                {
                    properties.Value("camera/zoom", (double)e.NewValue);
                }
            }
        }

        /// <summary>
        /// Requires a viewport. Under the image lock it renders at the current pixel size, hands
        /// the viewport's back buffer to _d3dImage with software fallback allowed, and marks the
        /// whole area dirty. It runs on every arrange, so a resize always re-sets the surface
        /// pointer.
        /// </summary>
        private void InternalBindOrResize()
        {
            _d3dImage.Lock();

            {
                _viewport.Render(_d3dRect.Width, _d3dRect.Height);
                _d3dImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, _viewport.GetBackBuffer(), true);
                _d3dImage.AddDirtyRect(_d3dRect);
            }

            _d3dImage.Unlock();

            _bufferBound = true;
        }

        /// <summary>
        /// Sets or clears one option bit of the viewport while leaving the others untouched; does
        /// nothing without a viewport.
        /// </summary>
        private void SetPostProcessingOption(PostPorcessingOption option, bool setOption)
        {
            if (_viewport == null)
                return;

            if (setOption)
            {
                _viewport.ProcessingOptions |= option;
            }
            else
            {
                // Clearing ANDs with the complement, so only this option's bits are removed.
                _viewport.ProcessingOptions &= ~option;
            }
        }

        private static void TogglePostProcessingOption(DependencyObject obj, PostPorcessingOption option, bool setOption)
        {
            // checkScene is false here because SetPostProcessingOption handles a missing viewport
            // itself.
            var view = GetPropertyTarget(obj, false);
            if (view == null)
                return;

            view.SetPostProcessingOption(option, setOption);
            view.InvalidateVisual();
        }
    }
}
