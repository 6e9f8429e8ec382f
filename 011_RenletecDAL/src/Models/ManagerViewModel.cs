/*
 * Base for the managers that track data services. It subscribes to the service started and stopped
 * events when the instance is initialized and unsubscribes at shutdown, routing each event to the
 * OnServiceStarted and OnServiceStopped hooks. Subclasses override OnAcceptServiceEvent, which
 * acts as the Prism filter, so only events about their own service type reach the hooks.
 */
using Renletec.DAL.Services;
using Prism.Events;

namespace Renletec.DAL.Models
{
    public class ManagerViewModel : ObservableViewModel
    {
        SubscriptionToken m_tokenServiceStarted;
        SubscriptionToken m_tokenServiceStopped;

        protected ManagerViewModel(IEventAggregator eventAggregator) : base(eventAggregator) { }

        protected override void SubscribeEvents()
        {
            base.SubscribeEvents();
            // Handlers run on the publishing thread, and keepSubscriberReferenceAlive is true, so
            // the aggregator holds this instance strongly until UnubscribeEvents runs.
            m_tokenServiceStarted = EventAggregator.GetEvent<ServiceStartedEvent>().Subscribe(OnServiceStarted, ThreadOption.PublisherThread, true, OnAcceptServiceEvent);
            m_tokenServiceStopped = EventAggregator.GetEvent<ServiceStoppedEvent>().Subscribe(OnServiceStopped, ThreadOption.PublisherThread, true, OnAcceptServiceEvent);
        }

        protected override void UnubscribeEvents()
        {
            EventAggregator.GetEvent<ServiceStartedEvent>().Unsubscribe(m_tokenServiceStarted);
            EventAggregator.GetEvent<ServiceStoppedEvent>().Unsubscribe(m_tokenServiceStopped);
            // Tokens are cleared after unsubscribing, so a later subscription starts from fresh
            // tokens.
            m_tokenServiceStarted = null;
            m_tokenServiceStopped = null;
            base.UnubscribeEvents();
        }

        protected virtual void OnServiceStarted(IServiceBase service)
        {
        }

        protected virtual void OnServiceStopped(IServiceBase service)
        {
        }

        protected virtual bool OnAcceptServiceEvent(IServiceBase service)
        {
            return true;
        }
    }
}
