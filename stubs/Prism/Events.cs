// Stand-in for Prism's event aggregator (Prism.Core, not served by any registry here), written
// from the tree's callers: events are got by type from the aggregator, subscribed to on the
// publisher's thread or the UI thread, held weakly unless kept alive, filtered, and unsubscribed
// by token.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace Prism.Events
{
    public enum ThreadOption
    {
        /// <summary>The subscriber runs on the thread that publishes.</summary>
        PublisherThread,

        /// <summary>The subscriber is posted to the UI thread's synchronization context.</summary>
        UIThread,
    }

    /// <summary>Identifies one subscription; handed back to Unsubscribe.</summary>
    public sealed class SubscriptionToken
    {
    }

    public interface IEventAggregator
    {
        TEvent GetEvent<TEvent>() where TEvent : EventBase, new();
    }

    /// <summary>
    /// Holds one event of each type. The synchronization context current when it is made (the UI
    /// thread's, when the application makes it) receives the UIThread subscribers' calls.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> m_events = new Dictionary<Type, EventBase>();
        private readonly SynchronizationContext m_syncContext = SynchronizationContext.Current;

        public TEvent GetEvent<TEvent>() where TEvent : EventBase, new()
        {
            lock (m_events)
            {
                if (!m_events.TryGetValue(typeof(TEvent), out var existing))
                {
                    existing = new TEvent { SynchronizationContext = m_syncContext };
                    m_events.Add(typeof(TEvent), existing);
                }

                return (TEvent)existing;
            }
        }
    }

    public abstract class EventBase
    {
        internal SynchronizationContext SynchronizationContext { get; set; }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        private readonly List<Subscription> m_subscriptions = new List<Subscription>();

        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            return Subscribe(action, ThreadOption.PublisherThread);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption)
        {
            return Subscribe(action, threadOption, false);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            return Subscribe(action, threadOption, keepSubscriberReferenceAlive, null);
        }

        /// <summary>
        /// Without <paramref name="keepSubscriberReferenceAlive"/> the action and filter are held
        /// weakly: once their target is collected, the subscription ends.
        /// </summary>
        public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            var subscription = new Subscription
            {
                Token = new SubscriptionToken(),
                Action = new DelegateReference(action, keepSubscriberReferenceAlive),
                Filter = filter == null ? null : new DelegateReference(filter, keepSubscriberReferenceAlive),
                ThreadOption = threadOption,
            };

            lock (m_subscriptions)
            {
                m_subscriptions.Add(subscription);
            }

            return subscription.Token;
        }

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (m_subscriptions)
            {
                m_subscriptions.RemoveAll(s => s.Token == token);
            }
        }

        public virtual void Publish(TPayload payload)
        {
            var calls = new List<KeyValuePair<Action<TPayload>, ThreadOption>>();
            lock (m_subscriptions)
            {
                m_subscriptions.RemoveAll(s => !s.IsAlive);
                foreach (var subscription in m_subscriptions)
                {
                    var action = (Action<TPayload>)subscription.Action.Target;
                    var filter = (Predicate<TPayload>)subscription.Filter?.Target;
                    if (action != null && (subscription.Filter == null || filter != null))
                    {
                        calls.Add(new KeyValuePair<Action<TPayload>, ThreadOption>(
                            filter == null ? action : p => { if (filter(p)) action(p); },
                            subscription.ThreadOption));
                    }
                }
            }

            foreach (var call in calls)
            {
                var action = call.Key;
                if (call.Value == ThreadOption.UIThread && SynchronizationContext != null)
                {
                    SynchronizationContext.Post(_ => action(payload), null);
                }
                else
                {
                    action(payload);
                }
            }
        }

        private sealed class Subscription
        {
            public SubscriptionToken Token;
            public DelegateReference Action;
            public DelegateReference Filter;
            public ThreadOption ThreadOption;

            public bool IsAlive => Action.Target != null && (Filter == null || Filter.Target != null);
        }
    }

    /// <summary>A delegate held strongly, or through a weak reference to its target.</summary>
    internal sealed class DelegateReference
    {
        private readonly Delegate m_strong;
        private readonly WeakReference m_target;
        private readonly MethodInfo m_method;
        private readonly Type m_type;

        public DelegateReference(Delegate target, bool keepAlive)
        {
            // A static method has no target to lose, so it is kept as it is.
            if (keepAlive || target.Target == null)
            {
                m_strong = target;
            }
            else
            {
                m_target = new WeakReference(target.Target);
                m_method = target.Method;
                m_type = target.GetType();
            }
        }

        public Delegate Target
        {
            get
            {
                if (m_strong != null)
                {
                    return m_strong;
                }

                var target = m_target.Target;
                return target == null ? null : Delegate.CreateDelegate(m_type, target, m_method);
            }
        }
    }
}
