/*
 * Root view model that keeps the event aggregator and the synchronization context of the
 * constructing thread. It gives subclasses SubscribeEvents and UnubscribeEvents hooks, which
 * InitInstance and ShutdownInstance call only when an aggregator was supplied.
 */
using System.Threading;
using Prism.Events;
using Renletec.Common.Utility;

namespace Renletec.DAL.Models
{
    public class ObservableViewModel : ObservableObject
    {
     // Constructors

        protected ObservableViewModel(IEventAggregator eventAggregator)
        {
            this.EventAggregator = eventAggregator;
            // Captured at construction, so it is null when the object is built on a thread without
            // a context. It can be replaced later through the setter.
            this.SyncContext = SynchronizationContext.Current;
        }

     // Properties

        public IEventAggregator EventAggregator { get; private set; }

        public SynchronizationContext SyncContext { get; set; }

     // Methods

        protected virtual void SubscribeEvents()
        {
        }

        protected virtual void UnubscribeEvents()
        {
        }

        // internal
        internal virtual void InitInstance()
        {
            if (EventAggregator != null)
            {
                SubscribeEvents();
            }
        }

        // internal
        internal virtual void ShutdownInstance()
        {
            if (EventAggregator != null)
            {
                UnubscribeEvents();
            }
        }
    }
}
