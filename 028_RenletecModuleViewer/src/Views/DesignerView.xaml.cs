/*
 * Hosts a 3D presenter (`modelPresenter`, a `D3DView`) for a `DesignModel` and turns mouse and
 * keyboard input into picking, selection, hover and camera changes. Input arrives through the
 * `InputHandlerDelegateCommand` properties: press picks and captures, move drives either the
 * interaction or the pan, and release completes and frees the selected object. In the ISO view,
 * zoom, pan and rotate act on the presenter directly; in other views zoom and pan are raised as
 * bubbling routed events for a parent to handle. When the presenter reports a model change,
 * foot-metric properties and the model's `PropertyChanged` are bound, and their notifications are
 * posted to the synchronization context captured at construction to refresh the labels.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Renletec.Common.Prism.Modularity;
using Renletec.Common.Resources;
using Renletec.Common.Utility.Windows.Input;
using Renletec.Infrastructure.Models;
using Renletec.Module.Viewer.Resources;
using Renletec.Module.Viewer.Utility;
using Renletec.Services;
using Prism.Ioc;
using Rig.Interop;
using Rig.Interop.Com;
using Rig.Interop.Core;
using Rig.Interop.Core.Resources;
using Rig.Interop.Wpf;

namespace Renletec.Module.Viewer.Views
{
	/// <summary>
	/// 诊码工具
	/// </summary>
	public partial class DesignerView : UserControl
	{
		/// <summary>
		/// 脚型
		/// </summary>
		public static readonly DependencyProperty SideProperty =
		 DependencyProperty.Register("Side",
			typeof(ShapeDesign), typeof(DesignerView),
			new UIPropertyMetadata(ShapeDesign.SHAPE_LEFTFOOT | ShapeDesign.SHAPE_RIGHTFOOT, OnSideChanged));

		/// <summary>
		/// 显示的模型
		/// </summary>
		public static readonly DependencyProperty PresenterModelProperty =
		 DependencyProperty.Register("PresenterModel",
			typeof(DesignModel), typeof(DesignerView),
			new UIPropertyMetadata(null, OnPresenterModelChanged));

		/// <summary>
		/// Only this class can set `CurrentPosition`, through the private setter used by
		/// `UpdateCurrentPosition`; bindings can read it but not write it.
		/// </summary>
		private static readonly DependencyPropertyKey CurrentPositionPropertyKey =
			DependencyProperty.RegisterReadOnly("CurrentPosition",
			typeof(Point3D?), typeof(DesignerView),
			new UIPropertyMetadata(null));

		/// <summary>
		/// 当前位置
		/// </summary>
		public static readonly DependencyProperty CurrentPositionProperty =
			CurrentPositionPropertyKey.DependencyProperty;

		/// <summary>
		/// Gates zoom, pan, rotate and hover picking. `SetActive` sets it to true on mouse press,
		/// on context-menu opening, or on Return or Space; no code here sets it back to false.
		/// </summary>
		public static readonly DependencyProperty IsActiveProperty =
	  DependencyProperty.Register("IsActive",
		typeof(bool), typeof(DesignerView),
		new UIPropertyMetadata(false));

		/// <summary>
		/// 视方向
		/// </summary>
		public static readonly DependencyProperty ViewDirectionProperty =
				DependencyProperty.Register("ViewDirection",
					typeof(ViewDirection), typeof(DesignerView),
					new UIPropertyMetadata(ViewDirection.VIEWDIR_LEFT, OnViewDirectionChanged));

		/// <summary>
		/// 背景颜色
		/// </summary>
		public static readonly DependencyProperty BackgroundColorProperty =
		 DependencyProperty.Register("BackgroundColor",
			typeof(Color), typeof(DesignerView),
			new UIPropertyMetadata(Color.FromArgb(255, 0x4c, 0x4c, 0x4c)));

		public static readonly DependencyProperty ShowGridProperty =
	 DependencyProperty.Register("ShowGrid",
		typeof(bool), typeof(DesignerView),
		new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

		public static readonly DependencyProperty ZoomFactorProperty =
			DependencyProperty.Register("ZoomFactor",
				typeof(double), typeof(DesignerView),
				new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsRender));

		/// <summary>
		/// VNode点击路由事件
		/// </summary>
		public static readonly RoutedEvent VNodeRequestEvent =
			EventManager.RegisterRoutedEvent("VNodeRequest", RoutingStrategy.Bubble, typeof(VNodeRequestEventHandler), typeof(DesignerView));

		/// <summary>
		/// 反射模式缩放请求
		/// </summary>
		public static readonly RoutedEvent ReflectiveZoomRequestEvent =
			EventManager.RegisterRoutedEvent("ReflectiveZoomRequest", RoutingStrategy.Bubble, typeof(ReflectiveZoomRequestEventHandler), typeof(DesignerView));

		/// <summary>
		/// 反射模式定位请求
		/// </summary>
		public static readonly RoutedEvent ReflectivePositionRequestEvent =
			EventManager.RegisterRoutedEvent("ReflectivePositionRequest", RoutingStrategy.Bubble, typeof(ReflectivePositionRequestEventHandler), typeof(DesignerView));

		/// <summary>
		/// The object under the cursor. It is owned by this view and disposed in `ClearHover` when
		/// the hover target changes or the model changes.
		/// </summary>
		private RigObject m_hoverObject;
		/// <summary>
		/// The object picked on mouse press. It stays set through the drag until release or
		/// `ClearSelection`, is disposed there, and its presence enables `InteractionCommand`.
		/// </summary>
		private RigObject m_selectedObject;

		/// <summary>
		/// Each property is addressed by a path string and bound to the model's `Properties` in
		/// `modelPresenter_ModelChanged`; its `PropertyChanged` refreshes the metric labels.
		/// </summary>
		private readonly Rig.Interop.Property<double> m_footLength = new Rig.Interop.Property<double>("foot/metrics/length");
		private readonly Rig.Interop.Property<double> m_footWidth = new Rig.Interop.Property<double>("foot/metrics/width");
		private readonly Rig.Interop.Property<double> m_toeLineLength = new Rig.Interop.Property<double>("foot/metrics/toeline_length");

		/// <summary>
		/// Screen point used as the base for 2D panning. It is set on capture, moved forward on
		/// each 2D pan step, and nulled on release, so 2D panning happens only while the button is
		/// held.
		/// </summary>
		private Point? m_lastReflectivePosition;
		/// <summary>
		/// Shift state, sampled by `ToggleModifierCommand` and copied into every
		/// `VNodeRequestEventArgs` created afterwards.
		/// </summary>
		private bool m_shiftModifier;

		/// <summary>
		/// Captured when the control is constructed. Metric and milling-block notifications are
		/// posted here, so the label updates run on this context rather than on the thread that
		/// raised the notification.
		/// </summary>
		private readonly SynchronizationContext m_ctx = SynchronizationContext.Current;

		/// <summary>
		/// Constructor
		/// </summary>
		public DesignerView()
		{
			// Zoom and pan share a check that also blocks them while a context menu is open.
			// Rotate only needs the view to be active and in ISO mode.
			ZoomCommand = new InputHandlerDelegateCommand<D3DView>(OnZoomExecute, OnGestureCanExecute);
			PanCommand = new InputHandlerDelegateCommand<D3DView>(OnPanExecute, OnGestureCanExecute);
			RotateCommand = new InputHandlerDelegateCommand<D3DView>(OnRotateExecute, On3DGestureCanExecute);
			AcquireCaptureCommand = new InputHandlerDelegateCommand<D3DView>(OnAcquireCaptureExecute, OnAcquireCaptureCanExecute);
			ReleaseCaptureCommand = new InputHandlerDelegateCommand<D3DView>(OnReleaseCaptureExecute);
			InteractionCommand = new InputHandlerDelegateCommand<D3DView>(OnInteractionExecute, OnInteractionCanExecute);
			HoverCommand = new InputHandlerDelegateCommand<D3DView>(OnHoverExecute, OnHoverCanExecute);
			ToggleModifierCommand = new InputHandlerDelegateCommand(OnToggleModifierExecute);

			// These handlers are attached once for the lifetime of the control; rebinding to a new
			// model only changes what the properties track.
			m_footLength.PropertyChanged += OnFootMetricsChanged;
			m_footWidth.PropertyChanged += OnFootMetricsChanged;
			m_toeLineLength.PropertyChanged += OnFootMetricsChanged;

			InitializeComponent();

			// The toolbar starts semi-transparent, and the coordinate readout starts hidden.
			toolbar.Opacity = 0.4;
			txtCoordinates.Opacity = 0.0f;  // 初始化时不可见
		}

		/// <summary>
		/// 脚型
		/// </summary>
		private static void OnSideChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			// Static dependency-property callback; the cast guards against any other owner type.
			DesignerView self = obj as DesignerView;
			if (self != null)
			{
				self.SyncSide((ShapeDesign)e.NewValue);
			}
		}

		/// <summary>
		/// 视方向
		/// </summary>
		private static void OnViewDirectionChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			DesignerView self = obj as DesignerView;
			if (self != null)
			{
				self.modelPresenter.SetViewDirection((ViewDirection)args.NewValue);
			}
		}

		/// <summary>
		/// Only the ISO direction counts as 3D. Every other direction uses the 2D path, where zoom
		/// and pan are delegated through routed events and `RefreshPresenter` refits the view.
		/// </summary>
		public bool Is3DView => ViewDirection == ViewDirection.VIEWDIR_ISO;

		/// <summary>
		/// 获取视图
		/// </summary>
		public D3DView View => modelPresenter;

		/// <summary>
		/// 是否显示网格
		/// </summary>
		public bool ShowGrid
		{
			get { return (bool)GetValue(ShowGridProperty); }
			set { SetValue(ShowGridProperty, value); }
		}

		/// <summary>
		/// 脚型
		/// </summary>
		public ShapeDesign Side
		{
			get { return (ShapeDesign)GetValue(SideProperty); }
			set { SetValue(SideProperty, value); }
		}

		/// <summary>
		/// 显示的模型
		/// </summary>
		public DesignModel PresenterModel
		{
			get { return (DesignModel)GetValue(PresenterModelProperty); }
			set { SetValue(PresenterModelProperty, value); }
		}

		/// <summary>
		/// 当前位置
		/// </summary>
		public Point3D? CurrentPosition
		{
			get { return (Point3D?)GetValue(CurrentPositionProperty); }
			private set { SetValue(CurrentPositionPropertyKey, value); }
		}

		/// <summary>
		/// 是否正在响应UI
		/// </summary>
		public bool IsActive
		{
			get { return (bool)GetValue(IsActiveProperty); }
			set { SetValue(IsActiveProperty, value); }
		}

		/// <summary>
		/// 视方向
		/// </summary>
		public ViewDirection ViewDirection
		{
			get { return (ViewDirection)GetValue(ViewDirectionProperty); }
			set { SetValue(ViewDirectionProperty, value); }
		}

		/// <summary>
		/// 背景颜色
		/// </summary>
		public Color BackgroundColor
		{
			get { return (Color)GetValue(BackgroundColorProperty); }
			set { SetValue(BackgroundColorProperty, value); }
		}

		/// <summary>
		/// 缩放系数
		/// </summary>
		public double ZoomFactor
		{
			get { return (double)GetValue(ZoomFactorProperty); }
			set { SetValue(ZoomFactorProperty, value); }
		}

		/// <summary>
		/// 缩放命令
		/// </summary>
		public ICommand ZoomCommand { get; }

		/// <summary>
		/// 平移命令
		/// </summary>
		public ICommand PanCommand { get; }

		/// <summary>
		/// 旋转命令
		/// </summary>
		public ICommand RotateCommand { get; }

		/// <summary>
		/// 捕捉鼠标命令
		/// </summary>
		public ICommand AcquireCaptureCommand { get; }

		/// <summary>
		/// 释放鼠标命令
		/// </summary>
		public ICommand ReleaseCaptureCommand { get; }

		/// <summary>
		/// 交互命令
		/// </summary>
		public ICommand InteractionCommand { get; }

		/// <summary>
		/// 鼠标悬浮命令
		/// </summary>
		public ICommand HoverCommand { get; }

		/// <summary>
		/// 切换键命令
		/// </summary>
		public ICommand ToggleModifierCommand { get; }

		internal Rig.Interop.Property<double> FootLength { get; private set; }

		internal Rig.Interop.Property<double> FootWidth { get; private set; }

		internal Rig.Interop.Property<double> FootToeLineLength { get; private set; }

		/// <summary>
		/// VNode点击请求
		/// </summary>
		public event VNodeRequestEventHandler VNodeRequest
		{
			add { this.AddHandler(VNodeRequestEvent, value); }
			remove { this.RemoveHandler(VNodeRequestEvent, value); }
		}

		/// <summary>
		/// 反射模式缩放请求
		/// </summary>
		public event ReflectiveZoomRequestEventHandler ReflectiveZoomRequest
		{
			add { this.AddHandler(ReflectiveZoomRequestEvent, value); }
			remove { this.RemoveHandler(ReflectiveZoomRequestEvent, value); }
		}

		/// <summary>
		/// 反射模式定位请求
		/// </summary>
		public event ReflectivePositionRequestEventHandler ReflectivePositionRequest
		{
			add { this.AddHandler(ReflectivePositionRequestEvent, value); }
			remove { this.RemoveHandler(ReflectivePositionRequestEvent, value); }
		}

		/// <summary>
		/// 刷新视图
		/// </summary>
		public void RefreshPresenter()
		{
			// After an update, the 2D views are refitted to the model, while the 3D view keeps the
			// user's current camera.
			modelPresenter.Update();
			if (!Is3DView)
			{
				modelPresenter.ZoomToFit();
			}
		}

		// 处理上下文菜单
		private void modelPresenter_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			// The element's old menu is dropped and the event marked handled before any lookup. A
			// menu therefore appears only when a pick ray, an interactive object, a matching view
			// model and a data template are all found.
			var source = e.Source as FrameworkElement;
			source.ContextMenu = null; // 清除原先的弹出菜单
			e.Handled = true;

			// 获取鼠标坐标并选取对象
			Point match_pt = new Point(e.CursorLeft, e.CursorTop);
			PickRay pickRay = modelPresenter.GetPickRay(match_pt);
			if (pickRay == null)
				return;

			// 第一个支持交互扩展的基元对象
			var sourceObject = modelPresenter.PickObjects(pickRay).FirstOrDefault(t => t.IsInteractiveExtensionSupported());
			if (sourceObject == null)
				return;

			// 通过交互Schema与左键一致查找对应的上下文菜单视模型
			string uxSchema = sourceObject.GetInteractionSchema();
			// Every registered `IContextMenuViewModel` is resolved, and the first one whose
			// `UxSchema` equals the object's interaction schema wins. Left-click interaction uses
			// the same schema.
			var viewModel = Prism.Ioc.ContainerLocator.Current.ResolveAllInstances<IContextMenuViewModel>()
					.FirstOrDefault(vm => vm.UxSchema == uxSchema);
			if (viewModel == null)
				return;

			// 找到对应的弹出菜单资源
			var res = this.TryFindResource(new DataTemplateKey(viewModel.GetType()));
			DataTemplate template = res as DataTemplate;
			if (template == null)
				return;

			// Content定制
			// 情景菜单也需要设置为Active
			SetActive();
			viewModel.Initialize(sourceObject);
			// A new `ContextMenu` is built from the template on each opening. It is offset 20
			// units right and 20 units up from the cursor, and opened directly instead of through
			// WPF's default handling.
			source.ContextMenu = (ContextMenu)template.LoadContent();
			source.ContextMenu.VerticalOffset = -20;
			source.ContextMenu.HorizontalOffset = 20;
			source.ContextMenu.DataContext = viewModel;
			source.ContextMenu.IsOpen = true;

			// 打开弹出菜单
			viewModel.OnOpenMenu();
		}

		/// <summary>
		/// Lets the view model that `modelPresenter_ContextMenuOpening` attached as `DataContext`
		/// react to the menu closing.
		/// </summary>
		private void modelPresenter_ContextMenuClosing(object sender, ContextMenuEventArgs e)
		{
			FrameworkElement source = e.Source as FrameworkElement;
			if (source == null || source.ContextMenu == null)
				return;

			// 上下文菜单关闭事件
			if (source.ContextMenu.DataContext is IContextMenuViewModel viewModel)
			{
				viewModel.OnCloseMenu();
			}
		}

		/// <summary>
		/// Rotation requires no event position or context-menu check, only an active view in ISO
		/// mode.
		/// </summary>
		private bool On3DGestureCanExecute(D3DView view, InputHandlerContext ctx)
		{
			return IsActive && Is3DView;
		}

		/// <summary>
		/// True only when the view is active, the event has a screen position, and no context menu
		/// is open on the view. This keeps mouse moves under an open menu from panning or
		/// interacting.
		/// </summary>
		private bool OnGestureCanExecute(D3DView view, InputHandlerContext ctx)
		{
			return IsActive
				&& ctx.EventPosition != null
				&& HasOpenedContextMenu(view) == false;
		}

		/// <summary>
		/// Hover needs only a position, so the coordinate readout updates even on an inactive view.
		/// Object highlighting inside `OnHoverExecute` still requires the full gesture check.
		/// </summary>
		private bool OnHoverCanExecute(D3DView view, InputHandlerContext ctx)
		{
			return ctx.EventPosition != null;
		}

		/// <summary>
		/// In 3D the wheel delta zooms the camera directly. In 2D the same delta is raised as
		/// `ReflectiveZoomRequest` together with the view.
		/// </summary>
		private void OnZoomExecute(D3DView view, InputHandlerContext ctx)
		{
			if (Is3DView)
			{
				view.ZoomRelative(ctx.WheelDelta);
			}
			else
			{
				var e = new ReflectiveZoomRequestEventArgs(ReflectiveZoomRequestEvent, ctx.WheelDelta, view);
				this.RaiseEvent(e);
			}
		}

		private void OnPanExecute(D3DView view, InputHandlerContext ctx)
		{
			if (Is3DView)
			{
				// In 3D, scrolling is relative to the screen position stored by
				// `SetScreenPosition` at capture time.
				modelPresenter.Scroll((Point)ctx.EventPosition);
			}
			else if (m_lastReflectivePosition != null)
			{
				// The pan delta is measured from the previous event, not from the capture point.
				// For example, a last position of (100,50) and a current one of (110,45) give
				// (10,-5). A 2D pan happens only between capture and release, because
				// m_lastReflectivePosition is null outside that window.
				var v = (Point)ctx.EventPosition - (Point)m_lastReflectivePosition;
				var e = new ReflectivePositionRequestEventArgs(ReflectivePositionRequestEvent, v, view);
				// The base point is advanced before raising the event, so the next move yields
				// only the new increment.
				m_lastReflectivePosition = ctx.EventPosition;
				this.RaiseEvent(e);
			}
		}

		private void OnRotateExecute(D3DView view, InputHandlerContext ctx)
		{
			modelPresenter.Rotate((Point)ctx.EventPosition);
		}

		private bool OnAcquireCaptureCanExecute(D3DView view, InputHandlerContext ctx)
		{
			return ctx.EventPosition != null;
		}

		/// <summary>
		/// Pressing activates the view, disposes any previous selection, selects the first picked
		/// object and sends it an `XTM_LBUTTON` interaction, then captures the mouse. When no pick
		/// ray is available there is no selection and no capture, but the screen position and the
		/// 2D pan base are still recorded.
		/// </summary>
		private void OnAcquireCaptureExecute(D3DView view, InputHandlerContext ctx)
		{
			SetActive();

			// 拾取鼠标点评选中的对象
			PickRay pickRay = modelPresenter.GetPickRay((Point)ctx.EventPosition);
			if (pickRay != null)
			{
				ClearSelection();
				m_selectedObject = modelPresenter.PickObjects(pickRay).FirstOrDefault();
				if (m_selectedObject != null)
				{
					view.SelectObject(m_selectedObject);

					view.InteractionRequest((Point)ctx.EventPosition, m_selectedObject, XToolModifier.XTM_LBUTTON);
					// A node request is raised only if the object's interaction attributes are
					// non-zero; see `CreateNodeRequestArgs`.
					RaiseNodeRequest(CreateNodeRequestArgs(m_selectedObject, true));
				}

				// 请求捕捉鼠标
				ctx.Capture();
			}

			modelPresenter.SetScreenPosition((Point)ctx.EventPosition);
			m_lastReflectivePosition = ctx.EventPosition;
		}

		/// <summary>
		/// Release sends `XTM_COMPLETE`, deselects the object, raises a node request with
		/// `acquireCapture` false, and disposes the object. The screen position, the pan base and
		/// the capture are reset whether or not anything was selected.
		/// </summary>
		private void OnReleaseCaptureExecute(D3DView view, InputHandlerContext ctx)
		{
			if (m_selectedObject != null)
			{
				view.InteractionRequest((Point)ctx.EventPosition, m_selectedObject, XToolModifier.XTM_COMPLETE);
				view.SelectObject(m_selectedObject, false);
				RaiseNodeRequest(CreateNodeRequestArgs(m_selectedObject, false));
				m_selectedObject.Dispose();
				m_selectedObject = null;
			}

			modelPresenter.ResetScreenPosition();
			m_lastReflectivePosition = null;

			// 释放鼠标捕捉
			ctx.ReleaseCapture();
		}

		/// <summary>
		/// Drag interaction runs only while an object picked on press is still held and the general
		/// gesture check passes.
		/// </summary>
		private bool OnInteractionCanExecute(D3DView view, InputHandlerContext ctx)
		{
			return m_selectedObject != null && OnGestureCanExecute(view, ctx);
		}

		/// <summary>
		/// Each move sends `XTM_MOVE` to the selected object and then recomputes `CurrentPosition`
		/// from a fresh pick ray at the same point.
		/// </summary>
		private void OnInteractionExecute(D3DView view, InputHandlerContext ctx)
		{
			view.InteractionRequest((Point)ctx.EventPosition, m_selectedObject, XToolModifier.XTM_MOVE);

			// 计算当前搜索指示的坐标
			UpdateCurrentPosition(modelPresenter.GetPickRay((Point)ctx.EventPosition));
		}

		/// <summary>
		/// The coordinate readout is updated before the gesture check, so it tracks the cursor even
		/// when highlighting is blocked.
		/// </summary>
		private void OnHoverExecute(D3DView view, InputHandlerContext ctx)
		{
			// 拾取鼠标点评选中的对象
			PickRay pickRay = modelPresenter.GetPickRay((Point)ctx.EventPosition);

			// 计算当前搜索指示的坐标
			UpdateCurrentPosition(pickRay);

			if (OnGestureCanExecute(view, ctx))
			{
				if (pickRay != null)
				{
					var hoverObject = modelPresenter.PickObjects(pickRay).FirstOrDefault();
					// The old hover object is released only when the first picked object differs
					// from it. A null pick clears the hover, and the tooltip is cleared along with
					// it.
					if (!Equals(hoverObject, m_hoverObject))
					{
						ClearHover();
						m_hoverObject = hoverObject;
						if (m_hoverObject != null)
						{
							view.HoverObject(m_hoverObject);

							// The tooltip text changes only while the annotation render group is
							// enabled; otherwise `ClearHover` leaves it empty.
							if (modelPresenter.IsRenderGroupEnabled(RenderGroup.RG_ANNOTATION))    // 高亮的时候才修改提示
							{
								txtObjectTip.Text = m_hoverObject.GetInteractionTooltip();
							}
						}
					}
				}

				// 触发当前可交互对象
				if (m_hoverObject != null)
				{
					// An `XTM_NONE` interaction is sent to the hover object on every qualifying
					// move, not only when the hover object changes.
					view.InteractionRequest((Point)ctx.EventPosition, m_hoverObject, XToolModifier.XTM_NONE);
				}
			}
		}

		private void OnToggleModifierExecute(InputHandlerContext obj)
		{
			// Either Shift key counts; the state is read from the keyboard at the moment the
			// command runs.
			m_shiftModifier = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
		}

		/// <summary>
		/// Mirrors the overlay layout for the chosen foot. For the left foot, the caption and info
		/// sit left, the tooltip and metrics sit right, and the toolbar goes to grid column 3; for
		/// the right foot, everything is swapped and the toolbar goes to column 0. Any other value
		/// only clears the caption and leaves the alignments and toolbar column as they were.
		/// </summary>
		private void SyncSide(ShapeDesign side)
		{
			if (side == ShapeDesign.SHAPE_LEFTFOOT)
			{
				txtSideCaption.Text = Strings.ID_TEXT_LEFT_FOOT;
				txtSideCaption.HorizontalAlignment = HorizontalAlignment.Left;
				txtCoordinates.HorizontalAlignment = HorizontalAlignment.Left;
				txtBlockInfo.HorizontalAlignment = HorizontalAlignment.Left;
				txtObjectTip.HorizontalAlignment = HorizontalAlignment.Right;
				footMetrics.HorizontalAlignment = HorizontalAlignment.Right;
				Grid.SetColumn(toolbar, 3);
			}
			else if (side == ShapeDesign.SHAPE_RIGHTFOOT)
			{
				txtSideCaption.Text = Strings.ID_TEXT_RIGHT_FOOT;
				txtSideCaption.HorizontalAlignment = HorizontalAlignment.Right;
				txtCoordinates.HorizontalAlignment = HorizontalAlignment.Right;
				txtBlockInfo.HorizontalAlignment = HorizontalAlignment.Right;
				txtObjectTip.HorizontalAlignment = HorizontalAlignment.Left;
				footMetrics.HorizontalAlignment = HorizontalAlignment.Left;
				Grid.SetColumn(toolbar, 0);
			}
			else
			{
				txtSideCaption.Text = string.Empty;
			}
		}

		/// <summary>
		/// Focus is requested only when the control is focusable, so that `OnKeyDown` and the
		/// commands bound to keys receive input.
		/// </summary>
		private void SetActive()
		{
			IsActive = true;
			if (Focusable)
			{
				Focus();
			}
		}

		// 判断视图是否打开了快捷菜单
		private static bool HasOpenedContextMenu(object source)
		{
			// Non-`FrameworkElement` sources are treated as having no open menu.
			FrameworkElement frameworkElement = source as FrameworkElement;
			return frameworkElement != null
				&& frameworkElement.ContextMenu != null
				&& frameworkElement.ContextMenu.IsOpen;
		}

		/// <summary>
		/// A missing model clears the position. A null pick ray with a model present keeps the last
		/// value instead of clearing it.
		/// </summary>
		private void UpdateCurrentPosition(PickRay pickRay)
		{
			if (PresenterModel == null)
			{
				CurrentPosition = null;
			}
			else if (pickRay != null)
			{
				CurrentPosition = PresenterModel.EvaluateCoordinate(pickRay);
			}
		}

		/// <summary>
		/// Deselects in the view and disposes the object, then empties the tooltip even if nothing
		/// was selected.
		/// </summary>
		private void ClearSelection()
		{
			if (m_selectedObject != null)
			{
				View.SelectObject(m_selectedObject, false);
				m_selectedObject.Dispose();
				m_selectedObject = null;
			}

			ClearToolTip();
		}

		/// <summary>
		/// Removes the hover highlight and disposes the object, then empties the tooltip even if
		/// nothing was hovered.
		/// </summary>
		private void ClearHover()
		{
			if (m_hoverObject != null)
			{
				View.HoverObject(m_hoverObject, false);
				m_hoverObject.Dispose();
				m_hoverObject = null;
			}

			ClearToolTip();
		}

		private void ClearToolTip()
		{
			txtObjectTip.Text = string.Empty;
		}

		private VNodeRequestEventArgs CreateNodeRequestArgs(RigObject source, bool acquireCapture)
		{
			var properties = source.GetInteractionProperties();
			VNodeRequestEventArgs args = null;
			if (properties != null)
			{
				uint attribs = properties.Value<uint>("vnode://interaction/attribs");
				if (attribs != 0)
				{
					args = new VNodeRequestEventArgs(VNodeRequestEvent, source.Uid, (VNodeAttributes)attribs, acquireCapture)
					{
						ShiftModifier = m_shiftModifier
					};
				}
			}

			return args;
		}

		private void RaiseNodeRequest(VNodeRequestEventArgs args)
		{
			if (args != null)
			{
				this.RaiseEvent(args);
			}
		}

		/// <summary>
		/// 处理窗口DPI变更
		/// </summary>
		protected override void OnDpiChanged(DpiScale oldDpi, DpiScale newDpi)
		{
			// The bitmap cache renders at the larger axis scale. For example, scales of 1.25 and
			// 1.5 give `RenderAtScale` 1.5, which keeps the cached image sharp on both axes.
			base.OnDpiChanged(oldDpi, newDpi);

			// 设定缓存图像的缩放
			bitmapCache.RenderAtScale = Math.Max(newDpi.DpiScaleX, newDpi.DpiScaleY);
		}

		/// <summary>
		/// Key down
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// An inactive view becomes active on Return or Space pressed with no modifier keys.
			// The key is still passed to the base handler in every case.
			if (!IsActive)
			{
				if ((e.Key == Key.Return || e.Key == Key.Space) && Keyboard.Modifiers == ModifierKeys.None)
				{
					SetActive();
				}
			}

			base.OnKeyDown(e);
		}

		private void UpdateFootMetrics()
		{
			// 更新脚长、脚宽和趾线长的显示

			if (m_footLength.IsValid && m_footLength.Value != 0.0)
			{
				// The length is shown with no decimals. A zero or invalid value shows "---" for
				// both the length and the estimated size.
				txtFootLength.Text = String.Format(Formats.ID_FMT_FOOT_LENGTH, m_footLength.Value.ToString("F0"));

				// 计算默认鞋码
				var estimated_eu_size = (m_footLength.Value / 10 + 1.5d) * 1.5d;
				// Rounds to the nearest half size. For example, a length of 260 gives (26 + 1.5) ×
				// 1.5 = 41.25; doubled that is 82.5, which rounds away from zero to 83, and halved
				// it is 41.5.
				estimated_eu_size = Math.Round(estimated_eu_size * 2, MidpointRounding.AwayFromZero) / 2;
				txtEUSize.Text = String.Format(Formats.ID_FMT_FOOT_EUSIZE, estimated_eu_size.ToString("F1"));
			}
			else
			{
				txtFootLength.Text = String.Format(Formats.ID_FMT_FOOT_LENGTH, "---");
				txtEUSize.Text = String.Format(Formats.ID_FMT_FOOT_EUSIZE, "---");
			}

			if (m_footWidth.IsValid && m_footWidth.Value != 0.0)
			{
				txtFootWidth.Text = String.Format(Formats.ID_FMT_FOOT_WIDTH, m_footWidth.Value.ToString("F0"));
			}
			else
			{
				txtFootWidth.Text = String.Format(Formats.ID_FMT_FOOT_WIDTH, "---");
			}

			if (m_toeLineLength.IsValid && m_toeLineLength.Value != 0.0)
			{
				txtToeLineLength.Text = String.Format(Formats.ID_FMT_FOOT_TOELINE_LENGTH, m_toeLineLength.Value.ToString("F0"));
			}
			else
			{
				txtToeLineLength.Text = String.Format(Formats.ID_FMT_FOOT_TOELINE_LENGTH, "---");
			}
		}

		private void UpdateMillingBlockInfo()
		{
			// With no model or no milling block, the label is emptied.
			var block = PresenterModel?.MillingBlock;
			if (block != null)
			{
				string info = String.Format(Formats.ID_FMT_MILLBLOCK, block.DisplayName);

				// 如果中可以确定资源库名称，加上资源库名称
				var librarian = ContainerLocator.Container.TryResolve<ILibrarian>();
				if (librarian != null)
				{
					var library = librarian[WellKnownBrowsers.BlockBrowser].FindLibrary(block.LibraryID);
					if (library != null)
					{
						info = String.Format("{0} @ {1}", info, library.LibraryName);
					}
				}

				txtBlockInfo.Text = info;
			}
			else
			{
				txtBlockInfo.Text = string.Empty;
			}
		}

		// Property绑定对象
		private void ClearBindings()
		{
			// Detaches the three metric properties from whatever model they were bound to, and
			// unsubscribes the handler from `PresenterModel` as it reads at the moment of the
			// call.
			m_footLength.Unbind();
			m_footWidth.Unbind();
			m_toeLineLength.Unbind();

			if (PresenterModel != null)
			{
				PresenterModel.PropertyChanged -= OnModelPropertyChanged;
			}
		}

		/// <summary>
		/// Selection and hover are released before refreshing so that objects picked before the
		/// change are disposed. Bindings are then attached to the current model, and both labels
		/// are recomputed at once rather than waiting for a notification.
		/// </summary>
		private void modelPresenter_ModelChanged(object sender, RoutedEventArgs e)
		{
			ClearSelection();
			ClearHover();
			RefreshPresenter();

			if (PresenterModel != null)
			{
				PresenterModel.PropertyChanged += OnModelPropertyChanged;
				PresenterModel.Properties.BindProperty(m_footLength);
				PresenterModel.Properties.BindProperty(m_footWidth);
				PresenterModel.Properties.BindProperty(m_toeLineLength);
			}

			// 更新脚长、脚宽和趾线长的显示
			UpdateFootMetrics();
			UpdateMillingBlockInfo();
		}

		/// <summary>
		/// Rebinding to the model is left to `modelPresenter_ModelChanged`; this callback only
		/// detaches.
		/// </summary>
		private static void OnPresenterModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as DesignerView)?.ClearBindings();
		}

		private void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Only milling-block changes are handled here. The update is posted to the captured
			// context instead of running inline.
			if (e.PropertyName == "MillingBlock")
			{
				m_ctx.Post(_ => { UpdateMillingBlockInfo(); }, null);
			}
		}

		private void OnFootMetricsChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Posts instead of updating directly, so `UpdateFootMetrics` runs on the captured
			// context whichever thread raised the change.
			m_ctx.Post(_ => { UpdateFootMetrics(); }, null);
		}
	}
}
