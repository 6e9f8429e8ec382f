/*
 * Hosts two design viewers side by side in a two-column grid and keeps them coordinated. Its
 * commands either collapse one column so the active side alone shows a 3D view, or restore both
 * sides with a front view. They also mirror scroll deltas from one side to the other with the
 * horizontal component negated. InitializeNavigation gives each side its own scoped region
 * manager, and regions added to those managers later receive behaviors that sync active state with
 * this control and tag the region with its left or right design side. Activation is
 * reference-counted, and zone navigation notifications are forwarded to the views and view models
 * in both sides' regions.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Renletec.Common.Prism.Regions;
using Renletec.Common.Prism.Services;
using Renletec.Module.Viewer.Utility;
using Prism.Common;
using Prism.Commands;
using Prism.Regions;
using Rig.Interop.Com;
using Rig.Interop.Core;
using Rig.Interop.Wpf;

namespace Renletec.Module.Viewer.Views
{
    /// <summary>
    /// Interaction logic for DesignerPairView.xaml
    /// </summary>
    public partial class DesignerPairView : UserControl, Prism.IActiveAware, IZoneNavigationAware
    {
        public DesignerPairView()
        {
            // The commands are created before InitializeComponent, so they already exist when the
            // XAML content is built.
            m_cmdToggle3D = new DelegateCommand<bool?>(OnToggle3D);
            m_cmdReflectivePosition = new DelegateCommand<object>(OnReflectivePosition);
            InitializeComponent();
        }

        public ICommand Toggle3DCommand
        {
            get { return m_cmdToggle3D; }
        }

        public ICommand ReflectivePositionCommand
        {
            get { return m_cmdReflectivePosition; }
        }

        public D3DView LeftView
        {
            get { return leftView.View; }
        }

        public D3DView RightView
        {
            get { return rightView.View; }
        }

        /// <summary>
        /// With a null service, neither side gets a scoped region manager, and zone notifications
        /// call the region views directly. The "LeftViewRM" key is looked up again in
        /// OnScopedRegionChanged to tell the two sides apart.
        /// </summary>
        public void InitializeNavigation(IZoneNavigationService navigationService)
        {
            m_navigationService = navigationService;
            if (m_navigationService != null)
            {
                // The collection handler is registered before the manager is assigned, so only
                // regions added to the manager afterwards pass through OnScopedRegionChanged.
                AttachScopedRegionManager(leftView, m_navigationService.GetScopedRegionManager("LeftViewRM"));
                AttachScopedRegionManager(rightView, m_navigationService.GetScopedRegionManager("RightViewRM"));
            }
        }

        /// <summary>
        /// A null argument counts as false. Only the active side is changed, and if neither side is
        /// active nothing happens. For example, if the left side is active and the argument is
        /// true, the left view turns isometric and column 1 shrinks to 0 px. If it is false, the
        /// left view returns to front, both views refresh and both columns return to equal star
        /// widths.
        /// </summary>
        private void OnToggle3D(bool? is3DView)
        {
            var use3DView = is3DView.HasValue && is3DView.Value;

            if (leftView.IsActive)
            {
                if (!use3DView)
                {
                    leftView.ViewDirection = ViewDirection.kFront;
                    leftView.RefreshPresenter();
                    rightView.RefreshPresenter();
                    SwitchToDualSideView();
                }
                else
                {
                    leftView.ViewDirection = ViewDirection.kIsometricTrimetric;
                    SwitchToSingleSideView(1);
                }
            }
            else if (rightView.IsActive)
            {
                if (!use3DView)
                {
                    rightView.ViewDirection = ViewDirection.kFront;
                    rightView.RefreshPresenter();
                    leftView.RefreshPresenter();
                    SwitchToDualSideView();
                }
                else
                {
                    rightView.ViewDirection = ViewDirection.kIsometricTrimetric;
                    SwitchToSingleSideView(0);
                }
            }
        }

        private void SwitchToDualSideView()
        {
            modelContainer.ColumnDefinitions[0].Width = kLengthDualSided;
            modelContainer.ColumnDefinitions[1].Width = kLengthDualSided;
        }

        /// <summary>
        /// Only the given column is zeroed, and the other keeps its star width, so it fills the
        /// whole grid.
        /// </summary>
        private void SwitchToSingleSideView(int collapseIndex)
        {
            modelContainer.ColumnDefinitions[collapseIndex].Width = kLengthCollapsed;
        }

        /// <summary>
        /// Any argument other than the request event args is ignored. Source is compared by
        /// reference with the two host controls. For example, a delta of (5, 3) from the left side
        /// scrolls the left view by (5, 3) and the right view by (-5, 3), mirroring the horizontal
        /// movement.
        /// </summary>
        private void OnReflectivePosition(object obj)
        {
            var posEventArgs = obj as ReflectivePositionRequestEventArgs;
            if (posEventArgs == null)
            {
                return;
            }

            if (posEventArgs.Source == this.leftView)
            {
                this.LeftView.ScrollRelative(posEventArgs.Delta);
                this.RightView.ScrollRelative(new Vector(-posEventArgs.Delta.X, posEventArgs.Delta.Y));
            }
            else if (posEventArgs.Source == this.rightView)
            {
                this.RightView.ScrollRelative(posEventArgs.Delta);
                this.LeftView.ScrollRelative(new Vector(-posEventArgs.Delta.X, posEventArgs.Delta.Y));
            }
        }

        /// <summary>
        /// The views are hidden rather than collapsed, so they keep their layout, and their
        /// presenters are refreshed when the control becomes visible again.
        /// </summary>
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                leftView.Visibility = Visibility.Visible;
                leftView.RefreshPresenter();
                rightView.Visibility = Visibility.Visible;
                rightView.RefreshPresenter();
            }
            else
            {
                leftView.Visibility = Visibility.Hidden;
                rightView.Visibility = Visibility.Hidden;
            }
        }

        #region Prism.IActiveAware members

        public event EventHandler IsActiveChanged;

        /// <summary>
        /// Activation is a counter rather than a flag. Each true increments it, and each false
        /// decrements it, with a floor of zero. For example, setting true twice and then false once
        /// leaves the counter at 1, so the control stays active and raises no event.
        /// </summary>
        public bool IsActive
        {
            get { return m_activeState != s_kStateInactive; }
            set
            {
                var oldState = m_activeState;
                if (value)
                {
                    ++m_activeState;
                }
                else
                {
                    // When the counter is already zero, the decrement gives -1 and Math.Max
                    // returns it to zero.
                    m_activeState = Math.Max(s_kStateInactive, --m_activeState);
                }

                // The event is raised only when the counter moves between zero and nonzero.
                if ((s_kStateInactive == oldState && s_kStateInactive != m_activeState) ||
                    (s_kStateInactive != oldState && s_kStateInactive == m_activeState))
                {
                    // Note: always just notify that the current object is activated - don't care about the real active state.
                    IsActiveChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        #endregion

        #region Renletec.Common.Prism.Services.IZoneNavigationAware members

        /// <summary>
        /// With a navigation service, the notification is routed through its current context;
        /// otherwise each target receives the call directly. Left-side regions are handled before
        /// right-side regions.
        /// </summary>
        public void OnNavigatingFromZone(string zoneID)
        {
            Action<IZoneNavigationAware> invokeAction;
            if (m_navigationService != null)
            {
                invokeAction = (v) => { m_navigationService.CurrentContext.NotifyNavigatingFromZone(v, zoneID); };
            }
            else
            {
                invokeAction = (v) => { v.OnNavigatingFromZone(zoneID); };
            }
            
            InvokePrismRegionAction<IZoneNavigationAware>(leftView, invokeAction);
            InvokePrismRegionAction<IZoneNavigationAware>(rightView, invokeAction);
        }

        public void OnNavigatedToZone(string zoneID)
        {
            Action<IZoneNavigationAware> invokeAction;
            if (m_navigationService != null)
            {
                invokeAction = (v) => { m_navigationService.CurrentContext.NotifyNavigatedToZone(v, zoneID); };
            }
            else
            {
                invokeAction = (v) => { v.OnNavigatedToZone(zoneID); };
            }
            
            InvokePrismRegionAction<IZoneNavigationAware>(leftView, invokeAction);
            InvokePrismRegionAction<IZoneNavigationAware>(rightView, invokeAction);
        }

        #endregion

        /// <summary>
        /// If the target has no region manager, the call returns silently. Otherwise the action is
        /// applied to every view in every region, and MvvmHelpers applies it to the view and to its
        /// data context wherever they implement T.
        /// </summary>
        private static void InvokePrismRegionAction<T>(DependencyObject target, Action<T> action) where T : class
        {
            IRegionManager regionManager = RegionManager.GetRegionManager(target);
            if (regionManager == null)
            {
                return;
            }

            foreach (var view in regionManager.Regions.SelectMany(r => r.Views))
            {
                MvvmHelpers.ViewAndViewModelAction<T>(view, action);
            }
        }

        private void AttachScopedRegionManager(DependencyObject target, IRegionManager manager)
        {
            // A weak event manager is used, so the region collection's subscription does not keep
            // this control alive.
            CollectionChangedEventManager.AddHandler(
                manager.Regions, OnScopedRegionChanged);
            RegionManager.SetRegionManager(target, manager);
        }

        /// <summary>
        /// Only added regions are handled. Each added region gets a SyncActiveStateBehavior bound
        /// to this control and a SyncModelSideBehavior for its side.
        /// </summary>
        private void OnScopedRegionChanged(object sender,
            NotifyCollectionChangedEventArgs e)
        {
            // Association on show-in-place border doesn't work as expected, switch to manual approach.
            if (e.Action != NotifyCollectionChangedAction.Add)
            {
                return;
            }

            ShapeDesign? scope = null;
            foreach (IRegion region in e.NewItems.OfType<IRegion>())
            {
                region.Behaviors.Add("SyncActiveStateBehavior",
                    new Renletec.Common.Prism.Regions.SyncActiveStateBehavior(this));

                if (!scope.HasValue)
                {
                    // The side is decided once, from the first new region in the notification. A
                    // region owned by the left scoped manager is treated as the left design, and
                    // any other region as the right design.
                    scope = (m_navigationService.GetScopedRegionManager("LeftViewRM") == region.RegionManager ?
                        ShapeDesign.kLeftDesign : ShapeDesign.kRightDesign);
                }
                region.Behaviors.Add("ModelSideSyncBehavior",
                    new SyncModelSideBehavior(scope.Value));
            }
        }

        private const int s_kStateInactive = 0;
        /// <summary>
        /// Equal star widths split the grid evenly between the two viewers.
        /// </summary>
        private static readonly GridLength kLengthDualSided = new GridLength(1, GridUnitType.Star);
        private static readonly GridLength kLengthCollapsed = new GridLength(0, GridUnitType.Pixel);
        private readonly DelegateCommand<bool?> m_cmdToggle3D;
        private readonly DelegateCommand<object> m_cmdReflectivePosition;
        /// <summary>
        /// This counts the activations that have not yet been matched by deactivations. It never
        /// drops below s_kStateInactive.
        /// </summary>
        private int m_activeState;
        private IZoneNavigationService m_navigationService;
    }
}
