// Stand-in for Microsoft.Xaml.Behaviors.Wpf (not served by any registry here), written from the
// tree's behaviors and actions (008, 020, 041, 046): each is attached to one object of type T,
// gets OnAttached and OnDetaching around that, and an action can be switched off with IsEnabled.
// Triggers (EventTrigger) attached through Interaction.Triggers run trigger actions when an event
// fires, e.g. an interaction request's Raised.
using System;
using System.Collections.Specialized;
using System.Windows;

[assembly: System.Windows.Markup.XmlnsDefinition("http://schemas.microsoft.com/xaml/behaviors", "Microsoft.Xaml.Behaviors")]

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>Adds behavior to the object it is attached to.</summary>
    public abstract class Behavior<T> : DependencyObject where T : DependencyObject
    {
        public T AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            if (AssociatedObject != null)
            {
                throw new InvalidOperationException("The behavior is already attached.");
            }

            AssociatedObject = (T)dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }

    /// <summary>
    /// An action run by a trigger on the object the trigger is attached to. Triggers and actions
    /// are freezables in freezable collections, so their bindings see the owner's DataContext.
    /// </summary>
    public abstract class TriggerAction : Freezable
    {
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register(
            nameof(IsEnabled), typeof(bool), typeof(TriggerAction), new PropertyMetadata(true));

        public bool IsEnabled
        {
            get => (bool)GetValue(IsEnabledProperty);
            set => SetValue(IsEnabledProperty, value);
        }

        protected DependencyObject AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        internal void CallInvoke(object parameter)
        {
            if (IsEnabled)
            {
                Invoke(parameter);
            }
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected abstract void Invoke(object parameter);

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }

    /// <summary>A trigger action for an object of type T.</summary>
    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        protected new T AssociatedObject => (T)base.AssociatedObject;
    }

    /// <summary>Runs its actions, in order, when it fires; in XAML they are its content.</summary>
    [System.Windows.Markup.ContentProperty(nameof(Actions))]
    public abstract class TriggerBase : Freezable
    {
        protected TriggerBase()
        {
            Actions = new TriggerActionCollection();
        }

        public TriggerActionCollection Actions { get; }

        protected DependencyObject AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = dependencyObject;
            foreach (var action in Actions)
            {
                action.Attach(dependencyObject);
            }
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            foreach (var action in Actions)
            {
                action.Detach();
            }
            AssociatedObject = null;
        }

        protected void InvokeActions(object parameter)
        {
            foreach (var action in Actions)
            {
                action.CallInvoke(parameter);
            }
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }

    /// <summary>
    /// Fires when the event EventName of SourceObject (the associated object when none is set) is
    /// raised, handing the event's args to its actions.
    /// </summary>
    public class EventTrigger : TriggerBase
    {
        public static readonly DependencyProperty SourceObjectProperty = DependencyProperty.Register(
            nameof(SourceObject), typeof(object), typeof(EventTrigger), new PropertyMetadata(null, (d, e) => ((EventTrigger)d).Resubscribe()));

        private object m_source;
        private Delegate m_handler;

        public string EventName { get; set; }

        public object SourceObject
        {
            get => GetValue(SourceObjectProperty);
            set => SetValue(SourceObjectProperty, value);
        }

        protected override void OnAttached() => Resubscribe();

        protected override void OnDetaching() => Unsubscribe();

        private void Resubscribe()
        {
            Unsubscribe();
            m_source = SourceObject ?? AssociatedObject;
            var info = m_source?.GetType().GetEvent(EventName);
            if (info == null)
            {
                m_source = null;
                return;
            }

            var invoke = GetType().GetMethod(nameof(OnEvent), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            m_handler = Delegate.CreateDelegate(info.EventHandlerType, this, invoke);
            info.AddEventHandler(m_source, m_handler);
        }

        private void Unsubscribe()
        {
            if (m_source != null)
            {
                m_source.GetType().GetEvent(EventName).RemoveEventHandler(m_source, m_handler);
                m_source = null;
            }
        }

        private void OnEvent(object sender, EventArgs e) => InvokeActions(e);
    }

    public sealed class TriggerActionCollection : FreezableCollection<TriggerAction>
    {
    }

    /// <summary>The triggers of one object; a trigger added here is attached to it.</summary>
    public sealed class TriggerCollection : FreezableCollection<TriggerBase>
    {
    }

    /// <summary>Holds the attached Triggers collection of an object.</summary>
    public static class Interaction
    {
        private static readonly DependencyProperty TriggersProperty = DependencyProperty.RegisterAttached(
            "ShadowTriggers", typeof(TriggerCollection), typeof(Interaction), new PropertyMetadata(null));

        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            var triggers = (TriggerCollection)obj.GetValue(TriggersProperty);
            if (triggers == null)
            {
                triggers = new TriggerCollection();
                ((INotifyCollectionChanged)triggers).CollectionChanged += (s, e) =>
                {
                    foreach (TriggerBase trigger in e.NewItems ?? new TriggerBase[0])
                    {
                        trigger.Attach(obj);
                    }
                };
                obj.SetValue(TriggersProperty, triggers);
            }
            return triggers;
        }
    }
}
