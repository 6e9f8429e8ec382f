/*
 * Keeps the measurement list for the client in the current context, gives each item a left or
 * right side, and pushes the chosen pair to the order. Items come either from
 * AddMeasurement(format, stream), which the 3D file import also uses, or from the database when a
 * client is assigned. On both paths the heavy work runs on a worker task while the item's IsBusy
 * is set, and a continuation on the UI context refreshes the commands. Client events that arrive
 * while the view is inactive only set _pendingChanges, and the reload happens on the next
 * activation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Renletec.Common.Params;
using Renletec.Common.Prism.Commands;
using Renletec.Common.Prism.Interactivity;
using Renletec.Common.Prism.Modularity;
using Renletec.Common.Prism.Services;
using Renletec.Common.Utility;
using Renletec.DAL;
using Renletec.DAL.Models;
using Renletec.DAL.Services;
using Renletec.Infrastructure.Extensions;
using Renletec.Module.Digitizer.Resources;
using Renletec.Module.Digitizer.Utility;
using Renletec.Services;
using Prism.Commands;
using Prism.Events;
using Rig.Interop;
using Rig.Interop.Core;

namespace Renletec.Module.Digitizer.ViewModels
{
    /// <summary>
    /// Besides backing the view, it is the pool that other code adds measurements into through
    /// IMeasurementPoolExtensibility.
    /// </summary>
    public class MeasurementsViewModel : ContextViewModel, IMeasurementPoolExtensibility, IZoneNavigationAware
    {
        private readonly ISettingsManager _settingsManager;
        private readonly DelegateCommandManager _commandManager = new DelegateCommandManager();
        private readonly ObservableCollection<MeasurementItemViewModel> _measurements = new ObservableCollection<MeasurementItemViewModel>();
        private readonly InteractionRequest _reqShowItem = new InteractionRequest();
        private readonly DialogRequest _reqShowModel = new DialogRequest();
        /// <summary>
        /// Filled in InitializeContext and again on every SettingsChangedEvent; its Order decides
        /// how AddMeasurement assigns sides.
        /// </summary>
        private readonly DigitizerSettings _settings = InstanceOf<DigitizerSettings>.Create();
        private SubscriptionToken _tokenClientAction;
        private SubscriptionToken _tokenServiceStarted;
        private SubscriptionToken _tokenSettings;

        /// <summary>
        /// Starts true so the first activation checks the measurement service; it is set to true
        /// again whenever a measurement data-access service starts.
        /// </summary>
        private bool _validateDBSchema = true;
        /// <summary>
        /// Incremented atomically for each new item, and reset to zero when the list is cleared or
        /// becomes empty.
        /// </summary>
        private int _seqNumber = 0;
        /// <summary>
        /// Side the next added item gets under a fixed order; Unknown means sides are filled
        /// automatically.
        /// </summary>
        private ShapeDesign _nextSide = ShapeDesign.Unknown;
        /// <summary>
        /// Set when a client change arrives while the view is inactive, so the reload is deferred
        /// to the next activation.
        /// </summary>
        private bool _pendingChanges;

        #region commands names

        private const string kCmdNameApply = "Apply";
        private const string kCmdNameClearList = "ClearList";
        private const string kCmdNameToggleSide = "ToggleSide";
        private const string kCmdNameDelete = "Delete";
        private const string kCmdName3DImport = "3DImport";
        private const string kCmdName3DView = "3DView";

        #endregion

        public MeasurementsViewModel(IHardwareManager manager, 
            Renletec.DAL.Models.ContextManager context, 
            IEventAggregator eventAggregator, 
            IInteractivityService interactivityService,
            ISettingsManager settingsManager) : base(context, eventAggregator, interactivityService)
        {
            this.HardwareManager = manager;
            _settingsManager = settingsManager;
            // Commands are kept by name in one manager, so a single RaiseCanExecuteChanged call
            // refreshes all of them.
            _commandManager.RegisterCommand(kCmdNameApply, new DelegateCommand(OnApplyExecute, OnApplyCanExecute));
            _commandManager.RegisterCommand(kCmdNameClearList, new DelegateCommand(OnClearListExecute, OnClearListCanExecute));
            _commandManager.RegisterCommand(kCmdNameToggleSide, new DelegateCommand<MeasurementItemViewModel>(OnToggleSideExecute));
            _commandManager.RegisterCommand(kCmdNameDelete, new DelegateCommand<MeasurementItemViewModel>(OnDeleteExecute, OnDeleteCanExecute));
            _commandManager.RegisterCommand(kCmdName3DView, new DelegateCommand<MeasurementItemViewModel>(OnView3D,OnView3DCanExecute));
            _commandManager.RegisterCommand(kCmdName3DImport, new DelegateCommand(OnStart3DImportExecute, OnStart3DImportCanExecute));
            this.Measurements = new ReadOnlyObservableCollection<MeasurementItemViewModel>(_measurements);
            this.PreviewBackgroundColor = Colors.Transparent;
            // Neutral defaults passed to CreateModel for every item unless they are set from
            // outside.
            this.Dpi = new DpiScale(1d, 1d);
        }

        #region ICommand Properties

        public ICommand ApplyCommand { get { return _commandManager[kCmdNameApply]; } }
        public ICommand ClearListCommand { get { return _commandManager[kCmdNameClearList]; } }
        public ICommand ToggleSideCommand { get { return _commandManager[kCmdNameToggleSide]; } }
        public ICommand DeleteCommand { get { return _commandManager[kCmdNameDelete]; } }
        public ICommand Import3DCommand { get { return _commandManager[kCmdName3DImport]; } }
        public ICommand Show3DCommand { get { return _commandManager[kCmdName3DView]; } }
        #endregion

        #region public properties

        public ReadOnlyObservableCollection<MeasurementItemViewModel> Measurements { get; private set; }

        public ReadOnlyObservableCollection<IDeviceViewModel> Digitizers
        {
            get
            {
                return this.HardwareManager.Pool["RT_Digitizers"];
            }
        }
        public IHardwareManager HardwareManager { get; private set; }
        public InteractionRequest ShowItemRequest
        {
            get
            {
                return _reqShowItem;
            }
        }

        public DialogRequest ShowModelRequest
        {
            get
            {
                return _reqShowModel;
            }
        }
        public Color PreviewBackgroundColor { get; set; }
        public DpiScale Dpi { get; set; }
        #endregion

        protected override void InitializeContext()
        {
            base.InitializeContext();
            // When no settings manager can be resolved from the container, the settings fall back
            // to their defaults.
            var manager = IocExtensions.TryResolve<ISettingsManager>(Prism.Ioc.ContainerLocator.Container);

            if (manager != null)
            {
                _settings.Load(manager);
            }
            else // fallback to a default setting
            {
                _settings.SetDefault();
            }
            // The next side follows the loaded order, so it is recomputed after each load.
            SetNextSide();
        }

        protected override void SubscribeEvents()
        {
            base.SubscribeEvents();
            // The third argument keeps strong subscriber references, so the tokens are needed to
            // unsubscribe. Client events are filtered and delivered on the UI thread because the
            // handler changes the observable list; service-start events run on the publisher
            // thread and only set a flag.
            _tokenClientAction = this.EventAggregator.GetEvent<ContextManagerClientEvent>().Subscribe(OnClientAction, ThreadOption.UIThread, true, OnFilterClientAction);
            _tokenServiceStarted = this.EventAggregator.GetEvent<ServiceStartedEvent>().Subscribe(OnServiceStarted, ThreadOption.PublisherThread,true, OnFilterService);
            _tokenSettings = this.EventAggregator.GetEvent<SettingsChangedEvent>().Subscribe(OnSettingsChanged);
        }

        protected override void UnubscribeEvents()
        {
            this.EventAggregator.GetEvent<ContextManagerClientEvent>().Unsubscribe(_tokenClientAction);
            this.EventAggregator.GetEvent<ServiceStartedEvent>().Unsubscribe(_tokenServiceStarted);
            this.EventAggregator.GetEvent<SettingsChangedEvent>().Unsubscribe(_tokenSettings);
            _tokenClientAction = _tokenServiceStarted = _tokenSettings = null;
            base.UnubscribeEvents();
        }

        protected override void ActivateViewModel()
        {
            base.ActivateViewModel();

            // The schema check runs once per service start: a warning shows if the service isn't
            // running, then the flag stays cleared until the next ServiceStartedEvent.
            if (_validateDBSchema)
            {
                if (!this.Context.MeasurementDAService.IsRunning)
                {
                    this.InteractionService.SafeShowMessage(Messages.ID_W_SCHEMA_VERSION, MessageBoxButton.OK, MessageBoxImage.Warning);

                }
                _validateDBSchema = false;
            }
            // Performs the reload that OnClientAction deferred while the view was inactive.
            if (_pendingChanges)
            {
                LoadClientMeasurements();
                _pendingChanges = false;
            }
            _commandManager.RaiseCanExecuteChanged();
        }

        protected override void DeactivateViewModel()
        {
            _pendingChanges = false;
            base.DeactivateViewModel();
        }

        /// <summary>
        /// Creates an empty item for the current client; AddMeasurement(format, data) fills it
        /// through Initialize before passing it on.
        /// </summary>
        internal MeasurementItemViewModel CreateMeasurementItemViewModel()
        {
            return new MeasurementItemViewModel(Interlocked.Increment(ref _seqNumber), 
                this.Context.UidClient, this.Context, 
                this.InteractionService, 
                _settingsManager, 
                this.SyncContext);
        }

        /// <summary>
        /// Wraps a stored measurement; its data is loaded later by the worker task in
        /// LoadClientMeasurements.
        /// </summary>
        private MeasurementItemViewModel CreateMeasurementItemViewModel(MeasurementItem measurement)
        {
            return new MeasurementItemViewModel(Interlocked.Increment(ref _seqNumber), 
                measurement, 
                this.Context, 
                this.InteractionService,
                _settingsManager, 
                this.SyncContext);
        }

        internal void AddMeasurement(MeasurementItemViewModel item)
        {
            // Marked busy first, so Apply, ClearList, Delete and View3D stay disabled for it until
            // the worker task finishes.
            item.IsBusy = true;

            // Under a fixed order the item takes _nextSide, any earlier item on that side becomes
            // Unknown, and _nextSide flips. For example, LeftRight yields Left, Right, Left, and
            // each new Left displaces the old one. Under automatic order the first free side is
            // filled, Left before Right, and the item stays Unknown when both sides are taken.
            if (_settings.Order != MeasurementOrder.Auto && _nextSide != ShapeDesign.Unknown)
            {
                // reset all items with the given side
                foreach (var other in _measurements.Where(i => i.Side == _nextSide))
                {
                    other.Side = ShapeDesign.Unknown;
                }

                item.Side = _nextSide;
                _nextSide = _nextSide == ShapeDesign.Left ? ShapeDesign.Right : ShapeDesign.Left;
            }
            else if (!ContainsItemForSide(ShapeDesign.Left))
            {
                item.Side = ShapeDesign.Left;
            }
            else if (!ContainsItemForSide(ShapeDesign.Right))
            {
                item.Side = ShapeDesign.Right;
            }
            // get user/host name
            item.SetCreationInfo(Environment.UserName, Environment.MachineName);

            _measurements.Add(item);
            // Reduction, saving (only while the service runs) and model creation happen off the UI
            // thread; an exception is stored in LoadError instead of propagating, and IsBusy is
            // cleared either way.
            Task.Run(() =>
            {
                try
                {
                    item.ReduceGeometry();
                    if (this.Context.MeasurementDAService.IsRunning)
                    {
                        item.Save();
                    }
                    item.CreateModel(this.PreviewBackgroundColor, this.Dpi);
                }
                catch (Exception ex)
                {
                    item.LoadError = ex;
                }
                item.IsBusy = false;
            }).ContinueWith(_=> 
            {
                // The continuation uses the synchronization context captured when AddMeasurement
                // was called, so the call must come from the UI thread; it refreshes commands and
                // asks the view to show the item.
                _commandManager.RaiseCanExecuteChanged();
                _reqShowItem.ExecuteRequest(item);
            }
            ,TaskScheduler.FromCurrentSynchronizationContext());
        }

        private bool ContainsItemForSide(ShapeDesign side)
        {
            return _measurements.Any(i => i.Side == side);
        }

        private bool HasBusyItems()
        {
            return _measurements.Any(i => i.IsBusy);
        }

        private void SyncSeqNumber()
        {
            // Numbering restarts only once the list is empty, so deleting item 2 of 3 still leaves
            // the next number at 4.
            if (_measurements.Count == 0)
            {
                _seqNumber = 0;
            }
        }

        private void LoadClientMeasurements()
        {
            // The list is cleared first, so with no running service or no assigned client it ends
            // up empty.
            ClearMeasuremetsCollection();
            if (!this.Context.MeasurementDAService.IsRunning || Context.UidClient == Guid.Empty)
                return;

            var provider = this.Context.MeasurementDAService.LoadMeasurements(Context.UidClient, null);
            // All rows are fetched in one range, from 0 to count.
            var count = provider.FetchCount();
            if (count == 0)
                return;

            // Items go in marked busy, so they can't be deleted or viewed before their data is
            // loaded.
            _measurements.AddRange(provider.FetchRange(0, count).Select(mi =>
            {
                var item = this.CreateMeasurementItemViewModel(mi);
                item.IsBusy = true;
                return item;
            }));

            // A single task loads the items in list order; a failing item gets LoadError, and the
            // remaining items still load.
            Task.Run(() =>
            {
                foreach (var item in _measurements)
                {
                    try
                    {
                        item.Load();
                        item.CreateModel(this.PreviewBackgroundColor, this.Dpi);
                    }
                    catch(Exception ex)
                    {
                        item.LoadError = ex;
                    }
                    item.IsBusy = false;
                }
            }).ContinueWith(_ => this._commandManager.RaiseCanExecuteChanged(), TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void RemoveAllMeasurements()
        {
            // Stored rows are deleted only while the service runs; otherwise only the in-memory
            // list is cleared.
            if (this.Context.MeasurementDAService.IsRunning)
            {
                this.Context.MeasurementDAService.DeleteAll(Context.UidClient);
            }
            ClearMeasuremetsCollection();
        }

        private void ClearMeasuremetsCollection()
        {
            // Each item is disposed before the list is cleared and numbering resets.
            foreach (var measurement in _measurements)
            {
                measurement.Dispose();
            }
            _measurements.Clear();
            _seqNumber = 0;
        }

        #region Events's handlers

        private bool OnFilterClientAction(ContextManagerEventArgs a)
        {
            return a.Action == EntityAction.ClientAssigned ||
                   a.Action == EntityAction.ClientUnassigned ||
                   a.Action == EntityAction.RecordRemoved ||
                   a.Action == EntityAction.Initialized;
        }

        private void OnClientAction(ContextManagerEventArgs e)
        {
            // RecordRemoved passes the filter but doesn't reload; it only leads to the command
            // refresh below when the view is active.
            if (e.Action == EntityAction.ClientAssigned ||
                e.Action == EntityAction.ClientUnassigned ||
                e.Action == EntityAction.Initialized)
            {
                if (this.IsActive)
                {
                    LoadClientMeasurements();
                }
                else
                {
                    _pendingChanges = true;
                }
            }

            if(this.IsActive)
            {
                _commandManager.RaiseCanExecuteChanged();
            }
        }

        private void OnServiceStarted(IServiceBase obj)
        {
            _validateDBSchema = true;
        }

        private bool OnFilterService(IServiceBase service)
        {
            // Only measurement data-access services re-arm the schema check.
            return service as IMeasurementDAService != null;
        }

        private void OnSettingsChanged(ISettingsManager manager)
        {
            _settings.Load(manager);
            SetNextSide();
        }

        #endregion

        private void SetNextSide()
        {
            // LeftRight starts with Left and RightLeft with Right; any other order gives Unknown,
            // which selects automatic side filling.
            switch (_settings.Order)
            {
                case MeasurementOrder.LeftRight:
                    _nextSide = ShapeDesign.Left;
                    break;
                case MeasurementOrder.RightLeft:
                    _nextSide = ShapeDesign.Right;
                    break;
                default:
                    _nextSide = ShapeDesign.Unknown;
                    break;
            }
        }

        private bool OnApplyCanExecute()
        {
            // Apply needs an assigned client, a ready order, at least one item with a side, and no
            // item still processing.
            return !this.IsReadOnly && this.Context.IsOrderReady && (ContainsItemForSide(ShapeDesign.Left) || ContainsItemForSide(ShapeDesign.Right)) && !HasBusyItems();
        }

        private async void OnApplyExecute()
        {
            // The first item on each side is taken; a missing side is passed on as null geometry.
            var left = _measurements.Where(m => m.Side == ShapeDesign.Left).FirstOrDefault();
            var right = _measurements.Where(m => m.Side == ShapeDesign.Right).FirstOrDefault();
            
            if (left == null && right == null)
                return;

            try
            {
                // The order update runs off the UI thread; a failure shows an error message
                // instead of the success popup.
                await Task.Run(() => this.Context.SetOrderMeasurement(left?.GeometryData, right?.GeometryData));
                this.InteractionService.SafeShowPopup(Messages.ID_MSG_MEASUREMENT_APPLIED);
            }
            catch (Exception ex)
            {
                this.InteractionService.SafeShowMessage(Messages.ID_E_APPLY, MessageBoxButton.OK, MessageBoxImage.Error, ex);
            }
            _commandManager.RaiseCanExecuteChanged();
        }

        private bool OnClearListCanExecute()
        {
            return _measurements.Count != 0 && !HasBusyItems();
        }

        private void OnClearListExecute()
        {
            // Only an explicit No cancels; No is also the default button.
            if (this.InteractionService.SafeShowMessage(Messages.ID_MSG_CONFIRM_LISTCLEAR, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.No)
                return;

            RemoveAllMeasurements();
            _commandManager.RaiseCanExecuteChanged();
        }
        /// <summary>
        /// Only refreshes the command states, because Apply depends on which sides are taken.
        /// </summary>
        private void OnToggleSideExecute(MeasurementItemViewModel item)
        {
            _commandManager.RaiseCanExecuteChanged();
        }

        private bool OnDeleteCanExecute(MeasurementItemViewModel arg)
        {
            return arg != null && !arg.IsBusy;
        }

        private void OnDeleteExecute(MeasurementItemViewModel item)
        {

            if (this.InteractionService.SafeShowMessage(Messages.ID_MSG_CONFIRM_DELETE, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.No)
                return;

            // The stored row is deleted only while the service runs; the item is always disposed
            // and removed from the list.
            if (this.Context.MeasurementDAService.IsRunning)
            {
                this.Context.MeasurementDAService.Delete(item.Uid);            
            }

            item.Dispose();
            _measurements.Remove(item);
            // Resets numbering if this was the last item.
            SyncSeqNumber();
            _commandManager.RaiseCanExecuteChanged();
        }

        private bool OnStart3DImportCanExecute()
        {
            return GeoImportTools.CanImport3D();        
        }

        /// <summary>
        /// Each chosen file is added as a measurement in the format of the chosen filter, the way a
        /// device hands in its data.
        /// </summary>
        private void OnStart3DImportExecute()
        {
            // The dialog starts in the folder that the settings give for mesh imports; a cancelled
            // dialog returns null and nothing is imported.
            var selection = this.InteractionService.SelectImportFiles(_settingsManager.GetFolderEnsureLocation(AppFolder.MeshImport));
            if (selection == null)
                return;

            foreach (var path in selection.Item2)
            {
                // The stream can be closed right after the call, because AddMeasurement copies its
                // content into the item before the worker task starts.
                using (var data = File.OpenRead(path))
                {
                    // The factory's TypeName serves as the format key for Initialize.
                    AddMeasurement(selection.Item1.TypeName, data);
                }
            }
        }

        private static bool OnView3DCanExecute(MeasurementItemViewModel arg)
        {
            return arg != null && !arg.IsBusy;
        }

        private void OnView3D(MeasurementItemViewModel obj)
        {            
            var dialogVM = new MeasurementModelViewViewModel() { Measurement = obj };
            _reqShowModel.ShowDialog(dialogVM);
        }

        #region IMeasurementPoolExtensibility implementation

        public bool IsReadOnly
        {
            get
            {
                // Without an assigned client the pool is read-only, and Apply stays disabled.
                return Guid.Empty == this.Context.UidClient;
            }
        }
        public void AddMeasurement(string format, Stream data)
        {
            // A KeyNotFoundException while the item is created or filled shows the invalid-format
            // message; any other exception is caught silently. _seqNumber is incremented first, so
            // a failed import leaves a gap in the numbering.
            try
            {
                var item = CreateMeasurementItemViewModel();
                using (new ScopedStreamState(data, 0))
                {
                    data.CopyTo(item.Initialize(format));
                }
                this.AddMeasurement(item);
                
            }
            catch (KeyNotFoundException)
            {
                this.InteractionService.SafeShowMessage(Messages.ID_E_INVALID_FORMAT, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception)
            {
            }
        }
        #endregion

        public void OnNavigatingFromZone(string zoneID)
        {
        }

        public void OnNavigatedToZone(string zoneID)
        {
            // CanImport3D queries the reader factories on each read, so it is re-announced
            // whenever this zone is entered.
            this.NotifyPropertyChanged(nameof(CanImport3D));
        }

        public bool CanImport3D => GeoImportTools.CanImport3D();
    }
}
