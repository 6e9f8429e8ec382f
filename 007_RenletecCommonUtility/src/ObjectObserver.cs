/*
 * Runs registered callbacks when a watched INotifyPropertyChanged object raises PropertyChanged.
 * It subscribes through PropertyChangedEventManager, so the observer does not hold the target's
 * event directly. Callers register a callback with either a property name, a name predicate or no
 * filter. They then attach a target, and each incoming event runs every callback whose filter
 * accepts the property name. Callbacks marked as synchronized are marshalled with
 * SyncContext.Send, which blocks until the callback has run on that context.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Threading;
using System.Windows;

namespace Renletec.Common.Utility
{
    /// <summary>
    /// Property값의 변경을 그 객체가 아닌 Observer가 관찰할 수 있도록 분리시키기 위한 객체
    /// </summary>
    public sealed class ObjectObserver : IWeakEventListener
    {
        #region ActionInfo Class
        /// <summary>
        /// Pairs a property-name filter with a callback. Equality uses both delegates, so the
        /// HashSet drops a registration only when the same filter and action delegates are added
        /// again.
        /// </summary>
        private class ActionInfo : IEquatable<ActionInfo>
        {
            public  Predicate<string>   Filter;
            public  Action              Action;
            public  bool                IsSynchnonized;

            public ActionInfo(Predicate<string> filter, Action action)
            {
                Filter  = filter;
                Action  = action;
            }

            public bool Equals(ActionInfo other)
            {
                if (other == null) return false;
                if (ReferenceEquals(this, other)) return true;

                return Equals(Filter, other.Filter) && Equals(Action, other.Action);
            }

            public override bool Equals(object obj)
            {
                var equals = obj as ActionInfo;
                if (null == equals) return false;

                return Equals(equals);
            }

            /// <summary>
            /// Each Register(string, ...) call builds a new lambda, so registering the same name
            /// and action twice keeps two entries.
            /// </summary>
            public override int GetHashCode() => Filter.GetHashCode() + Action.GetHashCode();
        }
        #endregion


        private readonly HashSet<ActionInfo> m_actions = new HashSet<ActionInfo>();

        private INotifyPropertyChanged      m_target;
        /// <summary>
        /// Captured from the constructing thread and null if that thread has no context.
        /// Synchronized callbacks need a non-null context here before any event arrives.
        /// </summary>
        private SynchronizationContext      m_syncCtx     = SynchronizationContext.Current;


        #region Constructors
        public ObjectObserver()
        {
        }

        public ObjectObserver(INotifyPropertyChanged target)
        {
            Attach(target);
        }
        #endregion

        #region Accessory
        public INotifyPropertyChanged Target => m_target;

        public SynchronizationContext SyncContext
        {
            get => m_syncCtx;
            set => m_syncCtx = value;
        }
        #endregion

        #region Registration
        public void Register(string propertyName, Action action) => Register(propertyName, action, false);
        public void Register(string propertyName, Action action, bool isSynchronized)
        {
            if(string.IsNullOrEmpty(propertyName))  throw new ArgumentNullException(nameof(propertyName));

            // Names are compared ordinally. An event with a null or empty PropertyName, meaning
            // all properties changed, matches none of these filters.
            Register(s => propertyName.Equals(s, StringComparison.Ordinal), action, isSynchronized);
        }

        public void Register(Predicate<string> filter, Action action) => Register(filter, action, false);

        public void Register(Predicate<string> filter, Action action, bool isSynchronized)
        {
            if(null == filter)      throw new ArgumentNullException(nameof(filter));
            if(null == action)      throw new ArgumentNullException(nameof(action));

            m_actions.Add(new ActionInfo(filter, action) { IsSynchnonized = isSynchronized });
        }

        public void Register(Action action) => Register(_ => true, action);
        public void Register(Action action, bool isSynchronized) => Register(_ => true, action, isSynchronized);

        public void Attach(INotifyPropertyChanged target)
        {
            // Detaching first keeps at most one target subscribed, so calling Attach again swaps
            // targets.
            Detach();
            if (null == target) return;

            m_target = target;
            // An empty property name subscribes this listener to changes of every property of the
            // target.
            PropertyChangedEventManager.AddListener(m_target, this, string.Empty);
        }

        public void Detach()
        {
            if (null == m_target) return;

            PropertyChangedEventManager.RemoveListener(m_target, this, string.Empty);
            m_target = null;
        }
        #endregion

        #region External Trigger
        /// <summary>
        /// 무조건 모든 Action들을 실행하기 위한 메서드
        /// </summary>
        public void UnconditionalUpdate()
        {
            foreach (var ai in m_actions)
            {
                // Registering or removing callbacks from inside a callback changes the set during
                // enumeration, and the HashSet enumerator then throws.
                if (ai.IsSynchnonized)
                    m_syncCtx.Send(_ => ai.Action(), null);
                else
                    ai.Action();
            }
        }
        #endregion

        #region IWeakEventListener Members
        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            var ea = e as PropertyChangedEventArgs;
            // Returning false tells the weak event manager this listener did not handle the event.
            if (null == ea)                         return false;

            foreach (var ai in m_actions)
            {
                // Only callbacks whose filter accepts the changed name run; the rest are skipped
                // for this event.
                if ( ! ai.Filter(ea.PropertyName)) continue;

                if (ai.IsSynchnonized)
                    m_syncCtx.Send(_ => ai.Action(), null);
                else
                    ai.Action();
            }

            return true;
        }
        #endregion
    }
}
