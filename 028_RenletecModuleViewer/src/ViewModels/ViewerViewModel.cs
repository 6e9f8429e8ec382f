using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows.Input;

using Prism.Commands;
using Prism.Events;

using Renletec.Common;
using Renletec.Common.Prism.Interactivity;
using Renletec.Common.Prism.Services;
using Renletec.Common.Resources;
using Renletec.Common.Utility;
using Renletec.DAL;
using Renletec.DAL.Models;
using Renletec.Infrastructure;
using Renletec.Services;

using Rig.Interop;
using Rig.Interop.Core;
using Rig.Interop.Prism;
using Rig.Interop.Resources;

using Renletec.Module.Viewer.Utility;

namespace Renletec.Module.Viewer.ViewModels
{
    /// <summary>
    /// View model for shape design.
    /// </summary>
    public class ViewerViewModel : ContextViewModel, IModellerExtensibility, IZoneNavigationAware
    {
        #region PropertyChanged event arg constants
        private static readonly PropertyChangedEventArgs kActiveSideArgs = PropertyExtensions.CreateEventArgs<ViewerViewModel>(m => m.ActiveSide);
        private static readonly PropertyChangedEventArgs kOrderArgs = PropertyExtensions.CreateEventArgs<ViewerViewModel>(m => m.Order);
        private static readonly PropertyChangedEventArgs kIsBusyArgs = PropertyExtensions.CreateEventArgs<ViewerViewModel>(m => m.IsBusy);
        private static readonly PropertyChangedEventArgs kBusyMessageArgs = PropertyExtensions.CreateEventArgs<ViewerViewModel>(m => m.BusyMessage);
        private static readonly PropertyChangedEventArgs kIsCompatibleArgs = PropertyExtensions.CreateEventArgs<ViewerViewModel>(m => m.IsCompatible);
        private static readonly PropertyChangedEventArgs kIs3DViewArgs = PropertyExtensions.CreateEventArgs<ViewerViewModel>(m => m.Is3DView);
        #endregion

        #region Construction
        public ViewerViewModel(ContextManager context, IEventAggregator eventAggregator, IInteractivityService interactivityService, ILibrarian libraryService)
            : base(context, eventAggregator, interactivityService)
        {
            this.LibraryService = libraryService;
            // Each side gets its own provider, and each provider calls LoadModel with that side as
            // its only parameter.
            m_leftModelProvider = CreateProvider(ShapeDesign.Left);
            m_rightModelProvider = CreateProvider(ShapeDesign.Right);

            // Both side properties feed one combined IsCompatible value, which is recomputed
            // whenever either side changes.
            m_leftIsCompatible.PropertyChanged += this.IsCompatibleChanged;
            m_rightIsCompatible.PropertyChanged += this.IsCompatibleChanged;
            this.VNodeRequestCommand = new DelegateCommand<VNodeRequestEventArgs>(this.OnVNodeRequestExecute, this.OnVNodeRequestCanExecute);
            this.ReflectiveZoomRequestCommand = new DelegateCommand<ReflectiveZoomRequestEventArgs>(this.OnReflectiveZoomRequestExecute, this.OnReflectiveZoomRequestCanExecute);
            this.ReflectivePositionRequestCommand = new DelegateCommand<ReflectivePositionRequestEventArgs>(this.OnReflectivePositionRequestExecute, this.OnReflectivePositionRequestCanExecute);
            this.Toggle3DViewCommand = new DelegateCommand(this.OnToggle3DViewExecute);
            this.LoadColorTableCommand = new DelegateCommand<ColorTableResource>(this.OnLoadColorTableExecute);
        }

        #endregion

        #region Public properties
        /// <summary>
        /// The active order.
        /// </summary>
        public OrderEntity Order { get { return Context.Order; } }

        /// <summary>
        /// Busy message
        /// </summary>
        public string BusyMessage
        {
            // The most recent message pushed wins. When the stack is empty, an empty string is
            // returned and Peek is never called.
            get { return IsBusy ? m_busyMessage.Peek() : String.Empty; }
        }

        /// <summary>
        /// Indicates if we are currently in 3D view
        /// </summary>
        public bool Is3DView { get { return m_is3DView; } }

        /// <summary>
        /// The library service
        /// </summary>
        public ILibrarian LibraryService { get; private set; }

        /// <summary>
        /// Provides access to viewer settings
        /// </summary>
        public ViewerSettings Settings { get { return SettingsHelper.Settings; } }

        /// <summary>
        /// Command when a virtual node needs to be resolved
        /// </summary>
        public ICommand VNodeRequestCommand { get; private set; }

        /// <summary>
        /// Command when a zoom request has been sent by the reflective tab
        /// </summary>
        public ICommand ReflectiveZoomRequestCommand { get; private set; }

        /// <summary>
        /// CommandWhen a camera position request has been sent by the reflective tab
        /// </summary>
        public ICommand ReflectivePositionRequestCommand { get; private set; }

        /// <summary>
        /// Handler to swap between 2D and 3D mode
        /// </summary>
        public ICommand Toggle3DViewCommand { get; private set; }

        /// <summary>
        /// Handler to apply a color table
        /// </summary>
        public ICommand LoadColorTableCommand { get; private set; }

        /// <summary>
        /// Requests for a toggle between 2D and 3D mode
        /// </summary>
        public InteractionRequest Toggle3DRequest { get { return m_reqToggle3D; } }

        /// <summary>
        /// Requests for a change in the camera position
        /// </summary>
        public InteractionRequest ReflectivePositionRequest { get { return m_reqReflectivePosition; } }

        /// <summary>
        /// The active design shape
        /// </summary>
        public ShapeDesign ActiveSide
        {
            get { return m_activeSide; }
            set
            {
                // Any is ignored, so ActiveSide always holds a single side and starts as Left.
                if (m_activeSide != value && value != ShapeDesign.Any)
                {
                    m_activeSide = value;
                    NotifyPropertyChanged(kActiveSideArgs);
                }
            }
        }

        /// <summary>
        /// Model data provider for the left model
        /// </summary>
        public ObjectDataProvider LeftModelProvider { get { return m_leftModelProvider; } }

        /// <summary>
        /// Model data provider for the right model
        /// </summary>
        public ObjectDataProvider RightModelProvider { get { return m_rightModelProvider; } }
        /// <summary>
        /// Indicates if the foot models are busy
        /// </summary>
        public bool IsBusy { get { return 0 < m_busyMessage.Count; } }

        /// <summary>
        /// Indicates the bind compatibility setting
        /// </summary>
        public bool IsCompatible { get { return m_isCompatible; } }
        #endregion

        #region Busy management
        public void EnableBusy(string message)
        {
            // Calls nest. Each EnableBusy needs a matching DisableBusy before IsBusy goes back to
            // false.
            m_busyMessage.Push(message);
            NotifyPropertyChanged(kBusyMessageArgs);
            NotifyPropertyChanged(kIsBusyArgs);
        }
        public void DisableBusy()
        {
            // An extra DisableBusy with nothing on the stack does nothing, so unbalanced unload
            // events cannot throw.
            if (0 < m_busyMessage.Count)
            {
                m_busyMessage.Pop();
                NotifyPropertyChanged(kBusyMessageArgs);
                NotifyPropertyChanged(kIsBusyArgs);
            }
        }
        #endregion

        #region Implementation of IZoneNavAware
        public void OnNavigatingFromZone(string zoneID)
        {
            // Do nothing 
        }
        public void OnNavigatedToZone(string zoneID)
        {
            // If we navigate away from the modeller zone, switch off the raw volume
            // display (external boundaries minus intrusions).
            if (Renletec.Common.Params.Products.Guids.TaltefenSE == Context.AppService.ProductID && "ModellerZone" != zoneID &&
                        Guid.Empty != Context.Order.Uid)
            {
                DesignModel model = Context.Order.LeftModel;
                if (null != model)
                {
                    model.Properties.Value("view/show_raw", false);
                }

                model = Context.Order.RightModel;
                if (null != model)
                {
                    model.Properties.Value("view/show_raw", false);
                }
            }
        }
        #endregion

        #region Implementation of ContextViewModel
        /// <summary>
        /// The load model method for provider; called on a background thread; watch out.
        /// </summary>
        /// <param name="side">Foot side to load; 'Left' means only load the left model and 'Right' means only laod the right model</param>
        /// <returns></returns>
        public DesignModel LoadModel(ShapeDesign side)
        {
            DesignModel model;
            // When the view model is inactive, the compatibility property is unbound and null is
            // returned, so the view releases the previous model.
            if (IsActive == false)
            {
                // Return a null model so that it can be garbage collected immediately
                model = RebindModelProperties(side, null);
                return model;
            }

            // Both providers load on background threads. This lock serialises left and right loads
            // so they do not rebind properties at the same time.
            lock (m_loadLock)
            {
                OrderEntity order;

                // But wait -- perhaps the entire order has been removed from the context (caused by logoff/login); this should result in no model being bound
                order = Context.LoadOrderModel();
                // A null order, for example after logoff, unbinds the side's property and binds no
                // model.
                if (null == order)
                {
                    model = null;
                }
                else
                {
                    lock (order.SyncRoot)
                    {
                        // Select the model for the side being loaded
                        model = ShapeDesign.Left == side ? order.LeftModel : order.RightModel;
                    }
                }

                // Rebind the compatibility property to the newly bound model
                model = RebindModelProperties(side, model);
                return model;
            }
        }

        protected override void SubscribeEvents()
        {
            base.SubscribeEvents();
            // Both subscriptions listen to the same event. Their filters split it so blob load and
            // unload go only to OnBlobAction and every other action goes to OnOrderAction.
            m_tokenOrderAction = EventAggregator.GetEvent<ContextManagerOrderEvent>().Subscribe(OnOrderAction, ThreadOption.UIThread, true, OnFilterOrderAction);
            m_tokenBlobAction = EventAggregator.GetEvent<ContextManagerOrderEvent>().Subscribe(OnBlobAction, ThreadOption.UIThread, true, OnFilterBlobAction);
        }
        protected override void UnubscribeEvents()
        {
            EventAggregator.GetEvent<ContextManagerOrderEvent>().Unsubscribe(m_tokenOrderAction);
            EventAggregator.GetEvent<ContextManagerOrderEvent>().Unsubscribe(m_tokenBlobAction);
            // The tokens are cleared after unsubscribing, so a repeated unsubscribe passes null
            // rather than a stale token.
            m_tokenOrderAction = null;
            m_tokenBlobAction = null;
            base.UnubscribeEvents();
        }
        protected override void ActivateViewModel()
        {
            base.ActivateViewModel();

            // Our order changed while we were inactive?; we need to notify our world
            if (m_pendingChanges)
            {
                // Reset our flag and notify if we should, otherwise refresh
                m_pendingChanges = false;
                // TriggerOrderEvents already refreshes the models, so RefreshModel is needed only
                // when no change was missed.
                TriggerOrderEvents();
            }
            else
            {
                RefreshModel();
            }
        }
        protected override void DeactivateViewModel()
        {
            // Clear the changed flag; this is used to determine if we should notify something has happened when we become the active content
            m_pendingChanges = false;
            // Refreshing while inactive makes LoadModel take its inactive path, so both sides
            // return null and their properties are unbound.
            RefreshModel();
            base.DeactivateViewModel();
        }
        protected override void InitializeContext()
        {
            base.InitializeContext();
            // The providers are created without a method name, so nothing loads until the context
            // exists. Setting the name enables loading.
            m_leftModelProvider.MethodName = "LoadModel";
            m_rightModelProvider.MethodName = "LoadModel";
        }
        protected override void ShutdownContext()
        {
            // Detach our method names to the data providers so we don't try to load a model when not necessary
            m_leftModelProvider.MethodName = null;
            m_rightModelProvider.MethodName = null;
            base.ShutdownContext();
        }
        #endregion

        #region Main handlers
        private void OnVNodeRequestExecute(VNodeRequestEventArgs e)
        {
            VNodeEventArgs args = new VNodeEventArgs(e.NodeUid, e.Attributes, e.AcquireCapture)
                {
                    ShiftModifier = e.ShiftModifier,
                    ControlModifier = e.ControlModifier
                };
            EventAggregator.GetEvent<UxVNodeEvent>().Publish(args);
        }
        private bool OnVNodeRequestCanExecute(VNodeRequestEventArgs e)
        {
            return (null != e) && (null != EventAggregator);
        }
        private void OnReflectivePositionRequestExecute(ReflectivePositionRequestEventArgs obj)
        {
            // Send this request onto someone who might want to handle it
            m_reqReflectivePosition.ExecuteRequest(obj);
        }
        private bool OnReflectivePositionRequestCanExecute(ReflectivePositionRequestEventArgs arg)
        {
            // We don't know where to dispatch this request so let's see what handles this
            return null != arg;
        }
        private void OnReflectiveZoomRequestExecute(ReflectiveZoomRequestEventArgs obj)
        {
            // Use the latest settings value if available
            float zoom = Settings.ZoomFactor + (Math.Sign(obj.Delta) * .1f);

            // Keep within the normal range
            if (0.21f > zoom)
            {
                zoom = 0.21f;
            }
            else if (1.0f < zoom)
            {
                zoom = 1.0f;
            }

            // Store in our settings
            Settings.ZoomFactor = zoom;
        }
        private bool OnReflectiveZoomRequestCanExecute(ReflectiveZoomRequestEventArgs arg)
        {
            // We don't know where to dispatch this request so let's see what handles this
            return null != arg;
        }
        private void OnToggle3DViewExecute()
        {
            // Toggle our state
            m_is3DView = !m_is3DView;

            // Notify this to our views
            m_reqToggle3D.ExecuteRequest(m_is3DView);

            // Notify any controls that bind to this mode
            NotifyPropertyChanged(kIs3DViewArgs);
        }
        private void OnLoadColorTableExecute(ColorTableResource colorTable)
        {
            if ((null != colorTable) && (null != RenderManager.Current))
            {
                // The instance is disposed right after it is applied, so SetColorTable is expected
                // to keep whatever it needs.
                using (ColorTableInstance colorTableInstance = RenderManager.Current.CreateColorTableInstance(colorTable))
                {
                    RenderManager.Current.SetColorTable(colorTableInstance);
                }
            }
        }
        #endregion

        #region Main methods
        private void RefreshModel()
        {
            m_leftModelProvider.Refresh();
            m_rightModelProvider.Refresh();
        }
        private void OnOrderAction(ContextManagerEventArgs e)
        {
            if (IsActive)
            {
                TriggerOrderEvents();
            }
            else
            {
                // Changes while inactive are recorded once and replayed by ActivateViewModel.
                m_pendingChanges = true;
            }
        }
        private bool OnFilterOrderAction(ContextManagerEventArgs e)
        {
            return (e.Action != EntityAction.BlobLoad && e.Action != EntityAction.BlobUnload);
        }
        private void OnBlobAction(ContextManagerEventArgs e)
        {
            // Blob events that arrive while inactive are dropped, so no busy message is pushed or
            // popped then.
            if (IsActive)
            {
                if (e.Action == EntityAction.BlobLoad)
                {
                    EnableBusy(Messages.ID_MSG_LOADING);
                }
                else if (e.Action == EntityAction.BlobUnload)
                {
                    DisableBusy();
                }
            }
        }
        private bool OnFilterBlobAction(ContextManagerEventArgs e)
        {
            return (e.Action == EntityAction.BlobLoad || e.Action == EntityAction.BlobUnload);
        }
        private void TriggerOrderEvents()
        {
            NotifyPropertyChanged(kOrderArgs);
            NotifyPropertyChanged(kActiveSideArgs);
            RefreshModel();
        }
        private ObjectDataProvider CreateProvider(ShapeDesign side)
        {
            // Initial load is disabled, so models load only on an explicit Refresh. Loads are
            // asynchronous, which is why LoadModel runs off the UI thread.
            return new ObjectDataProvider()
            {
                ObjectInstance = this,
                IsAsynchronous = true,
                IsInitialLoadEnabled = false,
                MethodParameters = { side }
            };
        }
        private void IsCompatibleChanged(object sender, PropertyChangedEventArgs e)
        {
            // A side with no valid bound value counts as compatible. Both sides must agree for the
            // result to be true, and with no models at all it is true.
            m_isCompatible = m_leftIsCompatible.IsValid ? m_leftIsCompatible.Value : true;
            m_isCompatible &= m_rightIsCompatible.IsValid ? m_rightIsCompatible.Value : true;
            NotifyPropertyChanged(kIsCompatibleArgs);
        }
        private DesignModel RebindModelProperties(ShapeDesign side, DesignModel model)
        {
            Rig.Interop.Property<bool> property = ShapeDesign.Left == side ? m_leftIsCompatible : m_rightIsCompatible;
            if (null != model && model.IsBound)
            {
                model.Properties.BindProperty(property);
            }
            else
            {
                property.Unbind();
            }
            return model;
        }
        #endregion

        #region Private fields
        private readonly InteractionRequest m_reqToggle3D = new InteractionRequest();
        private readonly InteractionRequest m_reqReflectivePosition = new InteractionRequest();

        private readonly ObjectDataProvider m_leftModelProvider;
        private readonly ObjectDataProvider m_rightModelProvider;
        private ShapeDesign m_activeSide = ShapeDesign.Left;
        private SubscriptionToken m_tokenOrderAction;
        private SubscriptionToken m_tokenBlobAction;
        private bool m_pendingChanges;
        private bool m_is3DView;

        private readonly Stack<string> m_busyMessage = new Stack<string>();
        private readonly object m_loadLock = new object();

        /// <summary>
        /// Property to hold value of compatible bind; if both left and right agree then we are compatible
        /// </summary>
        private readonly Rig.Interop.Property<bool> m_leftIsCompatible = new Rig.Interop.Property<bool>("model/is_compatible");
        private readonly Rig.Interop.Property<bool> m_rightIsCompatible = new Rig.Interop.Property<bool>("model/is_compatible");
        private bool m_isCompatible = true;
        #endregion
    }
}
