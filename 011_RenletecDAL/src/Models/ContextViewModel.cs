/*
 * Base view model for views tied to a ContextManager, implementing Prism's IActiveAware with a
 * counter so that activations can nest. InitInstance runs the base step, which subscribes events,
 * and then InitializeContext. ShutdownInstance calls ShutdownContext before the base unsubscribes.
 * Derived classes therefore set up their context after subscription and tear it down while still
 * subscribed. Both context hooks are skipped when no ContextManager was passed in.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using Renletec.Common.Prism.Services;
using Renletec.Common.Utility;
using Prism;
using Prism.Events;

namespace Renletec.DAL.Models
{
    public class ContextViewModel : ObservableViewModel, IActiveAware
    {
      // Fields

        static readonly PropertyChangedEventArgs kIsActiveArgs = PropertyExtensions.CreateEventArgs<ContextViewModel>(m => m.IsActive);

        /// <summary>
        /// Number of IsActive = true sets not yet matched by a false. IsActive reads true while
        /// this is above zero.
        /// </summary>
        int m_activeCount;
        IInteractivityService m_interactivity;

      // Constructors

        protected ContextViewModel(ContextManager contextManager, IEventAggregator eventAggregator, IInteractivityService interactivityService) : base(eventAggregator)
        {
            m_interactivity = interactivityService;
            this.Context = contextManager;
        }

      // Properties

        public ContextManager Context { get; private set; }
        public IInteractivityService InteractionService { get { return m_interactivity; } }

      // Events

        public event EventHandler IsActiveChanged;

      // Methods

        protected virtual void ActivateViewModel()
        {
            // Overrides of these two hooks need to call base, or the IsActive property-change
            // notification is not raised.
            NotifyPropertyChanged(kIsActiveArgs);
        }

        protected virtual void DeactivateViewModel()
        {
            NotifyPropertyChanged(kIsActiveArgs);
        }

        protected virtual void InitializeContext()
        {
        }

        protected virtual void ShutdownContext()
        {
        }

        protected virtual void OnInteractionServiceChanged()
        {
        }

      // ObservableViewModel

        internal override void InitInstance()
        {
            base.InitInstance();

            if (Context != null)
            {
                InitializeContext();
            }
        }

        internal override void ShutdownInstance()
        {
            if (Context != null)
            {
                ShutdownContext();
            }

            base.ShutdownInstance();
        }

      // IActiveAware
        
        public bool IsActive
        {
            get { return m_activeCount > 0; }
            set
            {
                int oldCount = m_activeCount;
                bool changed = false;

                if (value)
                {
                    m_activeCount++;
                }
                else
                {
                    // Clamped at zero so that an extra false cannot push the count negative and
                    // then require an extra true to reactivate.
                    m_activeCount = Math.Max(0, m_activeCount - 1);
                }

                // Only the 0 to non-zero and non-zero to 0 transitions run the hooks and raise
                // IsActiveChanged. For example, true, true, false leaves the count at 1 and raises
                // nothing after the first true.
                if (oldCount == 0 && m_activeCount != 0)
                {
                    ActivateViewModel();
                    changed = true;
                }
                else if (oldCount != 0 && m_activeCount == 0)
                {
                    DeactivateViewModel();
                    changed = true;
                }

                if (changed)
                {
                    IsActiveChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }
}
