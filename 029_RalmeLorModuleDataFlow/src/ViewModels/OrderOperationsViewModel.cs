/*
 * Provides New, Delete and Copy commands for the context's current order and ties the order's
 * dirty state to navigation: saving goes through CommitChanges and discarding rolls the order
 * back. Delete and Copy are enabled only while the context holds a non-empty order id, and their
 * enabled state is refreshed on every order event and after a copy. New and Copy first save a
 * dirty order and stop if that save fails. Failures are shown as messages and successes as popups.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using BLToolkit.EditableObjects;
using Renletec.Common.Prism.Interactivity;
using Renletec.Common.Prism.Services;
using Renletec.DAL;
using Renletec.DAL.Models;
using Renletec.Infrastructure.Interactivity.ViewModels;
using RalmeLor.Module.DataFlow.Resources;
using Prism.Commands;
using Prism.Events;

namespace RalmeLor.Module.DataFlow.ViewModels {
    public class OrderOperationsViewModel : EntityEditorViewModel {
        public OrderOperationsViewModel(
            ContextManager context, IEventAggregator eventAggregator, IInteractivityService interactivity, IApplicationService appService, ISettingsManager settingsManager)
          : base(context, eventAggregator, interactivity, appService, settingsManager) {
            m_cmdNewOrder = new DelegateCommand(OnNewOrderExecute);
            m_cmdDeleteOrder = new DelegateCommand(OnDeleteOrderExecute, CanExecuteOrderOperation);
            // Copy and Delete share one can-execute check, so both are enabled and disabled
            // together.
            m_cmdCopyOrder = new DelegateCommand(OnCopyOrderExecute, CanExecuteOrderOperation);
        }

        public override ICommand NewCommand => m_cmdNewOrder;
        public override ICommand DeleteCommand => m_cmdDeleteOrder;
        public override ICommand CopyCommand => m_cmdCopyOrder;

        #region ViewModelBase Overrides

        protected override bool IsEntityDirty() => Context.Order.IsDirty;

        protected override void OnNavigateDiscard(bool isShutdown) => Context.RollbackOrder();

        protected override bool OnNavigateSave(bool isShutdown) => CommitChanges();

        public override bool ConfirmNavigationRequest(string targetZoneID) => true;

        /// <summary>
        /// A clean order saves nothing and returns true. A save exception is shown, not rethrown,
        /// and false lets callers such as OnNewOrderExecute and OnCopyOrderExecute stop before
        /// changing the context.
        /// </summary>
        public override bool CommitChanges() {
            bool processed = true;
            try {
                if (Context.Order.IsDirty) {
                    Context.SaveOrder();
                }
            } catch (System.Exception exc) {
                InteractionService.SafeShowMessage(Renletec.Common.Resources.Messages.ID_E_SAVE_FAILED, MessageBoxButton.OK, MessageBoxImage.Error, exc);
                processed = false;
            }
            return processed;
        }

        protected override void SubscribeEvents() {
            base.SubscribeEvents();
            // Order events are handled on the UI thread because raising CanExecuteChanged updates
            // bound controls.
            m_tokenOrder = EventAggregator.GetEvent<ContextManagerOrderEvent>().Subscribe(OrderAction, ThreadOption.UIThread, true);
        }

        protected override void UnubscribeEvents() {
            EventAggregator.GetEvent<ContextManagerOrderEvent>().Unsubscribe(m_tokenOrder);
            m_tokenOrder = null;
            base.UnubscribeEvents();
        }

        /// <summary>
        /// Left empty, so this view model takes no action on an application shutdown request.
        /// </summary>
        protected override void OnAppShutdownRequest(object sender, CancelEventArgs e) {
        }

        #endregion

        /// <summary>
        /// A dirty order is saved first; if that save fails, the error is shown and
        /// no new order is created.
        /// </summary>
        private void OnNewOrderExecute() {
            if (!CommitChanges()) {
                return;
            }
            try {
                Context.NewOrder();
                Context.SaveOrder();
                InteractionService.SafeShowPopup(Messages.ID_MSG_ORDER_CREATED);
            } catch (System.Exception exc) {
                InteractionService.SafeShowMessage(Messages.ID_E_NEW_ORDER, MessageBoxButton.OK, MessageBoxImage.Error, exc);
            }
        }

        private void OnDeleteOrderExecute() {
            // The default button is No, and the delete runs unless the answer is No. The popup
            // appears only when DeleteOrder returns true; a false result shows nothing.
            if (InteractionService.SafeShowMessage(Messages.ID_MSG_CONFIRM_DELETE_ORDER, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.No) {
                return;
            }
            try {
                if (Context.DeleteOrder()) {
                    InteractionService.SafeShowPopup(Renletec.Common.Resources.Messages.ID_S_RECORD_DELETED);
                }
            } catch (System.Exception exc) {
                InteractionService.SafeShowMessage(Renletec.Common.Resources.Messages.ID_E_DELETE_FAILED, MessageBoxButton.OK, MessageBoxImage.Error, exc);
            }
        }

        /// <summary>
        /// Guid.Empty means the context holds no order, so there is nothing to copy or delete.
        /// </summary>
        private bool CanExecuteOrderOperation() => Guid.Empty != Context.UidOrder;

        private void OnCopyOrderExecute() {
            if (!CommitChanges()) {
                return;
            }
            try {
                // Enabled states are refreshed right after the copy. The catches go from most to
                // least specific: a missing order shows the not-found message, while any other
                // entity or general exception shows the copy-failed message without the exception
                // details.
                Context.CopyOrder(CopyOrderFlags.CopyEverything, Strings.ID_COPY_SUFFIX);
                RefreshCommandsCanExecute();
                InteractionService.SafeShowPopup(Renletec.Common.Resources.Messages.ID_S_RECORD_COPIED);
            } catch (Renletec.DAL.EntityNotFoundException<OrderEntity>) {
                InteractionService.SafeShowMessage(Renletec.Common.Resources.Messages.ID_E_RECORD_NOTFOUND, MessageBoxButton.OK, MessageBoxImage.Error);
            } catch (Renletec.DAL.EntityException) {
                InteractionService.SafeShowMessage(Renletec.Common.Resources.Messages.ID_E_COPY_FAILED, MessageBoxButton.OK, MessageBoxImage.Error);
            } catch (System.Exception) {
                InteractionService.SafeShowMessage(Renletec.Common.Resources.Messages.ID_E_COPY_FAILED, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Each order event from the context manager re-evaluates whether Copy and Delete can run.
        /// </summary>
        private void OrderAction(ContextManagerEventArgs e) => RefreshCommandsCanExecute();

        private void RefreshCommandsCanExecute() {
            m_cmdCopyOrder.RaiseCanExecuteChanged();
            m_cmdDeleteOrder.RaiseCanExecuteChanged();
        }

        private readonly DelegateCommand m_cmdNewOrder;
        private readonly DelegateCommand m_cmdDeleteOrder;
        private readonly DelegateCommand m_cmdCopyOrder;
        private SubscriptionToken m_tokenOrder;
    }
}
