/*
 * Exposes the context's current client and order and raises change notifications for them when the
 * context reports a begin, modify or group-end action on either one. Events are handled on the UI
 * thread. While the view model is active they notify at once. While it is inactive they set a
 * pending flag for that entity, which ActivateViewModel turns into one notification each.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using Renletec.DAL;
using Renletec.DAL.Models;
using Renletec.Common.Utility;
using Renletec.Common.Prism.Services;
using Prism.Events;

namespace Renletec.Module.CompactView.ViewModels
{
    public class LightIDViewModel
        : ContextViewModel
    {
        //
        // constructors
        //

        public LightIDViewModel(ContextManager context, IEventAggregator eventAggregator,
                                IInteractivityService interactivityService)
            : base(context, eventAggregator, interactivityService)
        {}

        //
        // properties
        //

        public ClientEntity Client { get { return Context.Client; } }
        public OrderEntity Order { get { return Context.Order; } }

        //
        // implementation
        //

        protected override void SubscribeEvents()
        {
            base.SubscribeEvents();

            // Both subscriptions keep a strong reference to this view model and share
            // OnActionFilter, so both tokens are released in UnubscribeEvents.
            m_tokenClientAction = EventAggregator.GetEvent<ContextManagerClientEvent>().Subscribe(OnClientAction,
                                                                                                  ThreadOption.UIThread,
                                                                                                  true, OnActionFilter);
            m_tokenOrderAction = EventAggregator.GetEvent<ContextManagerOrderEvent>().Subscribe(OnOrderAction,
                                                                                                ThreadOption.UIThread,
                                                                                                true, OnActionFilter);
        }
        protected override void UnubscribeEvents()
        {
            EventAggregator.GetEvent<ContextManagerClientEvent>().Unsubscribe(m_tokenClientAction);
            EventAggregator.GetEvent<ContextManagerOrderEvent>().Unsubscribe(m_tokenOrderAction);

            m_tokenClientAction = null;
            m_tokenOrderAction = null;
        }
        protected override void ActivateViewModel()
        {
            base.ActivateViewModel();

            // Each flag is checked on its own, so only entities that changed while inactive are
            // notified again; when both flags are set, Client is notified before Order.
            if(m_clientPending == true)
            {
                m_clientPending = false;
                NotifyPropertyChanged(kClientArgs);
            }

            if(m_orderPending == true)
            {
                m_orderPending = false;
                NotifyPropertyChanged(kOrderArgs);
            }
        }

        // eventing

        private void OnClientAction(ContextManagerEventArgs e)
        {
            // Several client events while inactive collapse into a single Client notification on
            // activation.
            if(IsActive)
            {
                NotifyPropertyChanged(kClientArgs);
            }
            else
            {
                m_clientPending = true;
            }
        }
        private void OnOrderAction(ContextManagerEventArgs e)
        {
            if(IsActive)
            {
                NotifyPropertyChanged(kOrderArgs);
            }
            else
            {
                m_orderPending = true;
            }
        }
        private bool OnActionFilter(ContextManagerEventArgs e)
        {
            // Only Begin, Modified and GroupEnd get through. Any other action on either entity is
            // dropped before the handlers run, so it never notifies and never sets a pending flag,
            // even while inactive.
            return e.Action == EntityAction.Begin
                   || e.Action == EntityAction.Modified || e.Action == EntityAction.GroupEnd;
        }

        //
        // data
        //

        private bool m_clientPending = false;
        private bool m_orderPending = false;

        private SubscriptionToken m_tokenClientAction, m_tokenOrderAction;

        /// <summary>
        /// Created once and reused; the expressions fix the property names Client and Order that
        /// bindings receive.
        /// </summary>
        private static readonly PropertyChangedEventArgs kClientArgs = PropertyExtensions.CreateEventArgs<LightIDViewModel>(m => m.Client);
        private static readonly PropertyChangedEventArgs kOrderArgs = PropertyExtensions.CreateEventArgs<LightIDViewModel>(m => m.Order);
    }
}
