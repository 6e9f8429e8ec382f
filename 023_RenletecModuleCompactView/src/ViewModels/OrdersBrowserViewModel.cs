/*
 * A view model that lists the current client's orders and keeps the list's current item in step
 * with the order loaded in the shared context. It subscribes to client and order events, delivered
 * on the UI thread: client events rebind the list to the context's orders, and order events move
 * the pointer or refresh the view. When the user changes the selected row, a 200 ms timer waits
 * for the selection to settle and then loads that order into the context. Before the pointer
 * leaves the loaded order, the editor commits its changes and can cancel the move; while it
 * commits, order events are dropped and any refresh they asked for is deferred. InitializeContext
 * positions the pointer before it attaches the selection handlers, ShutdownContext detaches them,
 * and Dispose releases the collection.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Timers;
using Renletec.Common.Data;
using Renletec.Common.Prism.Interactivity;
using Renletec.Common.Prism.Services;
using Renletec.DAL;
using Renletec.DAL.Models;
using Renletec.Infrastructure;
using Renletec.Infrastructure.Interactivity.Accessibility;
using Renletec.Services;
using Prism.Commands;
using Prism.Events;

namespace Renletec.Module.CompactView.ViewModels
{
    public class OrdersBrowserViewModel : ContextViewModel, IDisposable
    {
        private SubscriptionToken _tokenClientEvent;
        private SubscriptionToken _tokenOrderEvent;
        private readonly DelegateCommand _cmdNewOrder;
        private readonly DelegateCommand _cmdOpenOrder;
        private readonly DelegateCommand _cmdRefresh;
        private readonly DialogRequest _reqConfirmNavigate = new DialogRequest();
        private RebindableListCollectionView<OrderItem> _orders = new RebindableListCollectionView<OrderItem>();
        /// <summary>
        /// False only while OnSelectionChanging commits the editor; during that window
        /// OnFilterOrderAction rejects every order event.
        /// </summary>
        private bool _allowOrderEvents = true;
        /// <summary>
        /// Set when a Refresh or Update order event is rejected during a commit, and cleared
        /// whenever a refresh runs, so the deferred refresh runs at most once.
        /// </summary>
        private bool _refereshPending;
        /// <summary>
        /// Debounces user selection changes so that only the row the user settles on is loaded.
        /// </summary>
        private readonly Timer _selectionDelay;

        #region Constructors

        public OrdersBrowserViewModel(IEntityEditor orderEditor, 
            ContextManager context,
            IEventAggregator eventAggregator,
            IInteractivityService interactivityService,
            IKeyBindingService keyService)
            :base(context, eventAggregator, interactivityService)
        {
            OrderEditor = orderEditor;

            // AutoReset false makes each Start fire once. Three row changes 100 ms apart restart
            // the wait each time, so only the third row gets loaded, 200 ms after the last change.
            _selectionDelay = new Timer()
                              {
                                  AutoReset = false,
                                  Interval = 200,
                                  Enabled = false
                              };
            _selectionDelay.Elapsed += OnElapsedSelectionDelay;

            _cmdNewOrder = new DelegateCommand(OnNewOrderExecute, OnNewOrderCanExecute);
            _cmdOpenOrder = new DelegateCommand(OnOpenOrderExecute, OnOpenOrderCanExecute);
            // Refresh has no can-execute predicate, so it stays enabled.
            _cmdRefresh = new DelegateCommand(OnRefreshExecute);

            // Assign zone command target
            //
            var b = keyService?.Shortcut["QuickAction.Order"];
            (b?.Command as ShortcutZoneAwareCommand)?.SetTargetCommand(NewOrderCommand);
        }

        /// <summary>
        /// Dispose(false) releases nothing here, because the collection is disposed only on the
        /// disposing path.
        /// </summary>
        ~OrdersBrowserViewModel()
        {
            Dispose(false);
        }
        #endregion

        #region Interface

        public System.ComponentModel.ICollectionView Orders => _orders;

        public System.Windows.Input.ICommand NewOrderCommand => _cmdNewOrder;

        public System.Windows.Input.ICommand OpenOrderCommand => _cmdOpenOrder;

        public System.Windows.Input.ICommand RefreshCommand => _cmdRefresh;

        public DialogRequest ConfirmNavigateRequest => _reqConfirmNavigate;

        public IEntityEditor OrderEditor { get; private set; }
        #endregion

        #region Internals

        protected override void SubscribeEvents()
        {
            // Both subscriptions keep a strong reference to this subscriber and pass each event
            // through a filter before dispatching it on the UI thread.
            _tokenClientEvent = EventAggregator.GetEvent<ContextManagerClientEvent>()
                .Subscribe(OnClientAction,
                ThreadOption.UIThread,
                true, 
                OnFilterClientAction);

            _tokenOrderEvent = EventAggregator.GetEvent<ContextManagerOrderEvent>()
                .Subscribe(OnOrderAction,
                ThreadOption.UIThread,
                true, 
                OnFilterOrderAction);

            base.SubscribeEvents();
        }

        protected override void UnubscribeEvents()
        {
            // The tokens from SubscribeEvents identify these subscriptions; they are nulled
            // afterwards so that stale tokens are not reused.
            EventAggregator.GetEvent<ContextManagerClientEvent>()
                .Unsubscribe(_tokenClientEvent);

            EventAggregator.GetEvent<ContextManagerOrderEvent>()
                .Unsubscribe(_tokenOrderEvent);

            _tokenClientEvent = null;
            _tokenOrderEvent = null;

            base.UnubscribeEvents();
        }

        protected override void InitializeContext()
        {
            base.InitializeContext();

            // With no client in the context, the list stays unbound and has no current item.
            if (Context.UidClient != Guid.Empty)
            {
                // Sync vm with data properties
                //
                _orders.Bind(Context.ClientOrders, false);
                if (Context.UidOrder != Guid.Empty)
                {
                    _orders.MoveCurrentToPosition(Context.ClientOrders.IndexOfItem(Context.UidOrder));
                }
                else
                {
                    _orders.MoveCurrentToFirst();
                }
            }

            // Track current database item changes
            //
            _orders.CurrentChanged += OnSelectionChanged;
            // The handlers are attached only after the initial positioning, so that first move
            // neither starts the load timer nor asks the editor to commit.
            _orders.CurrentChanging += OnSelectionChanging;

        }

        protected override void ShutdownContext()
        {
            // Detaching here stops later pointer moves from loading orders or committing after the
            // context is shut down.
            _orders.CurrentChanged -= OnSelectionChanged;
            _orders.CurrentChanging -= OnSelectionChanging;

            base.ShutdownContext();
        }

        /// <summary>
        /// Handle context action from other actors
        /// </summary>
        protected virtual void OnClientAction(ContextManagerEventArgs e)
        {
            // Ensure synchronization
            //
            if (!e.IsSynchronizedWithContextClient(this))
            {
                // Events that are not synchronized with this view model's client are ignored.
                return;
            }

            // Every accepted client action rebinds, so the list reflects the client's current
            // order collection.
            _orders.Bind(Context.ClientOrders, false);

            // After an insert, the pointer follows the context's declared order; if none is
            // declared, it stays where the rebind left it.
            if (e.Action == EntityAction.Insert)
            {
                // Position current pointer to bound item
                //
                var uidOrder = Context.UidOrder;

                if (Guid.Empty != uidOrder)
                {
                    // Declared oreder select
                    var index = Context.ClientOrders.IndexOfItem(uidOrder);
                    _orders.MoveCurrentToPosition(index);
                }
            }
            else
            {
                // Default order select
                //
                if (Context.UidOrder == Guid.Empty)
                {
                    _orders.MoveCurrentToFirst();
                }
                // For actions other than insert, the New command's availability is re-evaluated,
                // since it depends on the editor's state.
                _cmdNewOrder.RaiseCanExecuteChanged();
            }
        }

        protected virtual bool OnFilterClientAction(ContextManagerEventArgs e)
        {
            // Only these five actions reach OnClientAction; client actions such as Refresh are
            // dropped.
            return e.Action == EntityAction.Load
                || e.Action == EntityAction.Unloaded
                || e.Action == EntityAction.Delete
                || e.Action == EntityAction.Insert
                || e.Action == EntityAction.Update;
        }

        protected virtual void OnOrderAction(ContextManagerEventArgs e)
        {
            // The pointer moves only when another actor loaded an order other than the selected
            // row. Moving it again for the same row would restart the timer and load the same
            // order a second time.
            if (e.Action == EntityAction.Load)
            {
                // Track other actors
                // 
                if (GetCurrentGridItemUid() != e.UidEntity)
                {
                    // Sync current pointer
                    //
                    var index = Context.ClientOrders.IndexOfItem(e.UidEntity);
                    _orders.MoveCurrentToPosition(index);
                }
            }
            else if (e.Action == EntityAction.Unloaded)
            {
                // Current order closed
                //
                _orders.MoveCurrentToPosition(-1);
            }
            else if (e.Action == EntityAction.Refresh || e.Action == EntityAction.Update)
            {
                // Track edit mode
                //
                _refereshPending = false;
                // This refresh covers any deferred one, so the pending flag is cleared first. The
                // pointer is then set again to the context's order, since the refresh can change
                // the row positions.
                _orders.Refresh();
                _orders.MoveCurrentToPosition(Context.ClientOrders.IndexOfItem(Context.UidOrder));
            }
            else if (e.Action == EntityAction.Delete)
            {
                // If the deleted order is the current row, the pointer moves to the next row, or
                // to the previous one when the deleted row was last.
                if (GetCurrentGridItemUid() == e.UidEntity)
                {
                    // Move pointer to next item if current deleted
                    //
                    if (!_orders.MoveCurrentToNext())
                    {
                        _orders.MoveCurrentToPrevious();
                    }
                }
                _refereshPending = false;
                _orders.Refresh();
            }
        }

        /// <summary>
        /// During a commit, an Update event returns false and sets the pending flag, and
        /// OnSelectionChanging later queues the refresh; a Delete in that window is dropped without
        /// a trace.
        /// </summary>
        protected virtual bool OnFilterOrderAction(ContextManagerEventArgs e)
        {
            // Check barricade and schedule refresh
            //
            if (!_allowOrderEvents)
            {
                if (e.Action == EntityAction.Refresh || e.Action == EntityAction.Update)
                {
                    _refereshPending = true;
                }
            }
            return _allowOrderEvents;
        }

        /// <summary>
        /// Handle line changed from user
        /// </summary>
        private void OnSelectionChanged(object sender, EventArgs e)
        {
            // Stopping a running timer before starting it again restarts the full 200 ms wait.
            if (_selectionDelay.Enabled)
            {
                _selectionDelay.Stop();
            }
            _selectionDelay.Start();  
        }

        private void OnElapsedSelectionDelay(object sender, ElapsedEventArgs e)
        {
            _selectionDelay.Stop();

            // The current item is null when the pointer is off the list; then nothing is loaded,
            // but the Open command is still re-evaluated.
            var order = _orders.CurrentItem as OrderItem;
            if (order != null)
            {
                Context.LoadOrder(order.Uid);
            }

            // Update toolbar
            _cmdOpenOrder.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Check if we can move from selected line
        /// </summary>
        private void OnSelectionChanging(object sender, CurrentChangingEventArgs e)
        {
            // No commit is attempted when no order is ready, when the move cannot be cancelled, or
            // when there is no editor.
            if (!Context.IsOrderReady || !e.IsCancelable || OrderEditor == null)
            {
                return;
            }
            try
            {
                // This blocks the events the commit raises, so they cannot move the pointer while
                // it is in the middle of a change.
                _allowOrderEvents = false;
                if (GetCurrentGridItemUid() == Context.UidOrder)
                {
                    // Only leaving the row of the loaded order needs a commit; a failed commit
                    // cancels the move and keeps the user on that row.
                    e.Cancel = !OrderEditor.CommitChanges();
                }
            }
            finally
            {
                // The finally block re-enables order events even if the commit throws.
                _allowOrderEvents = true;
            }

            if (_refereshPending)
            {
                _refereshPending = false;
                // The deferred refresh is posted so it runs after this handler returns, not while
                // the current-item change is still pending.
                SyncContext.Post(_ => _orders.Refresh(), null);
            }
        }

        /// <summary>
        /// Return uid of selected grid line or <see cref="Guid.Empty"/>
        /// </summary>
        private Guid GetCurrentGridItemUid()
        {
            var itm = _orders.CurrentItem as OrderItem;
            // A current item that is not an OrderItem also yields Guid.Empty.
            return itm != null ? itm.Uid : Guid.Empty;
        }

        #region Commands

        private void OnNewOrderExecute()
        {
            // New is delegated to the editor, so its effects arrive back here only through context
            // events.
            OrderEditor.NewCommand.Execute(null);
        }

        private void OnOpenOrderExecute()
        {
            OrderEditor.OpenCommand.Execute(null);
        }

        private void OnRefreshExecute()
        {
            _orders.Refresh();
        }

        private bool OnOpenOrderCanExecute()
        {
            // Open needs a selected row and an editor whose Open command exists and can execute.
            return _orders.CurrentItem != null 
	            && OrderEditor != null 
	            && OrderEditor.OpenCommand != null
	            && OrderEditor.OpenCommand.CanExecute(null);
        }

        private bool OnNewOrderCanExecute()
        {
            // OnClientAction re-evaluates this after non-insert client actions, since the editor's
            // New command can change availability.
            return OrderEditor != null 
	            && OrderEditor.NewCommand != null
	            && OrderEditor.NewCommand.CanExecute(null);
        }
        #endregion
        #endregion

        #region IDispose
        /// <summary>
        /// SuppressFinalize skips the finalizer, because Dispose(true) has already done the
        /// cleanup.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The null check and reset make a second Dispose leave the collection alone.
                if (_orders != null)
                {
                    _orders.Dispose();
                    _orders = null;
                }
            }
        }
        #endregion
    }
}
