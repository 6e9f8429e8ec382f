/*
 * Shows the context's current order in compact form and offers commands to create a new order or
 * open the current one through an injected order editor. Client and order events are all accepted
 * and handled on the UI thread; they refresh IsEditable, and for orders also Order, and they
 * re-query the commands. Activation repeats all of these notifications every time, so nothing is
 * stored while the view model is inactive.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Prism.Commands;
using Prism.Events;
using Renletec.Infrastructure;
using Renletec.Common.Prism.Services;
using Renletec.DAL;
using Renletec.DAL.Models;

namespace Renletec.Module.CompactView.ViewModels
{
    public class OrderCompactViewModel
        : ContextViewModel
    {
        //
        // constructors
        //

        public OrderCompactViewModel(ContextManager contextManager, IEventAggregator eventAggregator,
                                     IInteractivityService interactivityService, IEntityEditor orderEditor,
                                     ListManager listManager)
            : base(contextManager, eventAggregator, interactivityService)
        {
            _orderEditor = orderEditor;
            ListManager = listManager;

            _cmdNewOrder = new DelegateCommand(OnNewOrderExecute, OnNewOrderCanExecute);
            _cmdOpenOrder = new DelegateCommand(OnOpenOrderExecute, OnOpenOrderCanExecute);
        }

        //
        // properties
        //

        public OrderEntity Order { get { return Context.Order; } }
        /// <summary>
        /// True only when both a client and an order are selected, so both ids must be non-empty; a
        /// client without an order gives false.
        /// </summary>
        public bool IsEditable { get { return Guid.Empty != Context.UidClient && Context.UidOrder != Guid.Empty; } }

        //
        // commands
        //

        public ICommand NewOrderCommand { get { return _cmdNewOrder; } }
        public ICommand OpenOrderCommand { get { return _cmdOpenOrder; } }

        //
        // properties
        //

        public ListManager ListManager { get; private set; }

        //
        // commands
        //

        private bool OnNewOrderCanExecute()
        {
            // A null editor disables the command; otherwise the editor's own NewCommand decides.
            return _orderEditor != null && _orderEditor.NewCommand.CanExecute(null);
        }
        private void OnNewOrderExecute()
        {
            _orderEditor.NewCommand.Execute(null);
        }

        private void OnOpenOrderExecute()
        {
            _orderEditor.OpenCommand.Execute(null);
        }
        private bool OnOpenOrderCanExecute()
        {
            // IsEditable is checked first, so with no order selected the editor is never asked.
            return IsEditable && _orderEditor != null && _orderEditor.OpenCommand.CanExecute(null);
        }

        //
        // ViewModel overwrites
        //

        protected override void SubscribeEvents()
        {
            // No filter is given, so every client and order action reaches the handlers, whether
            // the view model is active or not.
            _tokenClientEvent = EventAggregator.GetEvent<ContextManagerClientEvent>().Subscribe(OnClientAction,
                                                                                                ThreadOption.UIThread, true);
            _tokenOrderEvent = EventAggregator.GetEvent<ContextManagerOrderEvent>().Subscribe(OnOrderAction,
                                                                                              ThreadOption.UIThread, true);
            base.SubscribeEvents();
        }
        protected override void UnubscribeEvents()
        {
            // Both subscriptions keep a strong reference to this view model, so both tokens have
            // to be released here.
            EventAggregator.GetEvent<ContextManagerClientEvent>().Unsubscribe(_tokenClientEvent);
            EventAggregator.GetEvent<ContextManagerOrderEvent>().Unsubscribe(_tokenOrderEvent);

            base.UnubscribeEvents();
        }
        protected override void ActivateViewModel()
        {
            // Re-notifies all state on each activation, whatever changed, because no pending flags
            // are kept.
            base.ActivateViewModel();

            NotifyPropertyChanged("IsEditable");
            NotifyPropertyChanged("Order");

            _cmdNewOrder.RaiseCanExecuteChanged();
            _cmdOpenOrder.RaiseCanExecuteChanged();
        }

        //
        // eventing
        //

        private void OnOrderAction(ContextManagerEventArgs obj)
        {
            // An order change can change whether an order is selected, so IsEditable, Order and
            // the open command are updated; the new-order command is not re-queried here.
            NotifyPropertyChanged("IsEditable");
            NotifyPropertyChanged("Order");

            _cmdOpenOrder.RaiseCanExecuteChanged();
        }
        private void OnClientAction(ContextManagerEventArgs obj)
        {
            // A client change affects IsEditable, so both commands are re-queried; Order is not
            // notified and waits for an order event or activation.
            NotifyPropertyChanged("IsEditable");

            _cmdNewOrder.RaiseCanExecuteChanged();
            _cmdOpenOrder.RaiseCanExecuteChanged();
        }

        //
        // data
        //

        private readonly IEntityEditor _orderEditor;

        private readonly DelegateCommand _cmdNewOrder;
        private readonly DelegateCommand _cmdOpenOrder;

        private SubscriptionToken _tokenOrderEvent;
        private SubscriptionToken _tokenClientEvent;
    }
}
