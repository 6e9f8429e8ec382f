using System;
using System.Threading;
using Prism.Events;

namespace Renletec.DAL.Models
{
    /// <summary>
    /// DefferedContextEvent used by Views to send client database synchronization event
    /// The deffered disposal mechanism allow not to send database event several times, while
    /// the views is removed from the user interface.
    /// The strong refernce to the IEventAggregator assure database views that the client database is syncronized
    /// while this intance is alive
    /// </summary>
    internal sealed class DefferedContextEvent<TEventType> : IDisposable where TEventType : PubSubEvent<ContextManagerEventArgs>, new()
    {
        static int m_instanceCount;

        ContextManagerEventArgs m_evtDisposeArgs;
        IEventAggregator m_eventAggregator;

        public DefferedContextEvent(IEventAggregator eventAggregator, ContextManagerEventArgs evtAcqure, ContextManagerEventArgs evtDisposeArgs)
        {
            m_eventAggregator = eventAggregator;
            m_evtDisposeArgs = evtDisposeArgs;

            // Static counter shared by every instance of this closed generic type, so each
            // TEventType keeps its own count. Only the first live instance publishes the acquire
            // event.
            if (1 == Interlocked.Increment(ref m_instanceCount))
            {
                var evt = eventAggregator.GetEvent<TEventType>();
                evt.Publish(evtAcqure);
            }
        }

        public void Dispose()
        {
            // Clearing the aggregator after the first call makes repeated Dispose calls harmless,
            // so the count drops once per instance.
            if (m_eventAggregator != null)
            {
                // The release event is published only when the last live instance goes away.
                if (0 == Interlocked.Decrement(ref m_instanceCount))
                {
                    var evt = m_eventAggregator.GetEvent<TEventType>();
                    evt.Publish(m_evtDisposeArgs);
                }
                m_eventAggregator = null;
            }
        }
    }
}
