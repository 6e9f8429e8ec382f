// Stand-in for Microsoft.Xaml.Behaviors.Wpf (not served by any registry here), written from the
// tree's behaviors and actions (008, 020, 041, 046): each is attached to one object of type T and
// gets OnAttached (nothing detaches them, so their OnDetaching overrides are not called), and an
// action can be switched off with IsEnabled.
// Views attach them in XAML through Interaction.Behaviors and Interaction.Triggers, where an
// EventTrigger runs its actions with the arguments of an event of its source object (024, 046).
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>Adds behavior to the object it is attached to.</summary>
    public abstract class Behavior<T> : DependencyObject, IAttachedObject where T : DependencyObject
    {
        public T AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = (T)dependencyObject;
            OnAttached();
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }

    /// <summary>
    /// An action run by a trigger on the object it is attached to, while it is enabled; it attaches
    /// the way a behavior does.
    /// </summary>
    public abstract class TriggerAction<T> : Behavior<T>, ITriggerAction where T : DependencyObject
    {
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register(
            nameof(IsEnabled), typeof(bool), typeof(TriggerAction<T>), new PropertyMetadata(true));

        public bool IsEnabled
        {
            get => (bool)GetValue(IsEnabledProperty);
            set => SetValue(IsEnabledProperty, value);
        }

        protected abstract void Invoke(object parameter);

        void ITriggerAction.CallInvoke(object parameter)
        {
            if (IsEnabled)
            {
                Invoke(parameter);
            }
        }
    }

    /// <summary>What a behavior, an action and a trigger share: they attach to one object.</summary>
    public interface IAttachedObject
    {
        void Attach(DependencyObject dependencyObject);
    }

    internal interface ITriggerAction : IAttachedObject
    {
        void CallInvoke(object parameter);
    }

    /// <summary>Attached objects that follow their owner: each added one is attached to it.</summary>
    public class AttachedCollection<T> : Collection<T> where T : IAttachedObject
    {
        private DependencyObject m_owner;

        internal void Attach(DependencyObject owner)
        {
            m_owner = owner;
            foreach (var item in this)
            {
                item.Attach(owner);
            }
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            if (m_owner != null)
            {
                item.Attach(m_owner);
            }
        }
    }

    /// <summary>
    /// Runs its actions with the arguments of the event named <see cref="EventName"/> of
    /// <see cref="SourceObject"/> (of the object it is attached to when no source is set). A
    /// Freezable, so its bindings see the DataContext of the element that holds it.
    /// </summary>
    [ContentProperty(nameof(Actions))]
    public class EventTrigger : Freezable, IAttachedObject
    {
        public static readonly DependencyProperty SourceObjectProperty = DependencyProperty.Register(
            nameof(SourceObject), typeof(object), typeof(EventTrigger), new PropertyMetadata(null, (d, e) => ((EventTrigger)d).Subscribe()));

        private static readonly MethodInfo s_onEvent = typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.Instance | BindingFlags.NonPublic);
        private DependencyObject m_associatedObject;
        private object m_source;
        private EventInfo m_event;
        private Delegate m_handler;

        public object SourceObject
        {
            get => GetValue(SourceObjectProperty);
            set => SetValue(SourceObjectProperty, value);
        }

        public string EventName { get; set; }

        public AttachedCollection<IAttachedObject> Actions { get; } = new AttachedCollection<IAttachedObject>();

        public void Attach(DependencyObject dependencyObject)
        {
            m_associatedObject = dependencyObject;
            Actions.Attach(dependencyObject);
            Subscribe();
        }

        protected override Freezable CreateInstanceCore()
        {
            return new EventTrigger();
        }

        private void Subscribe()
        {
            m_event?.RemoveEventHandler(m_source, m_handler);
            m_event = null;
            // A SourceObject that is set is the source even while its binding gives null; the
            // associated object is the source only when none is set.
            var isSourceSet = ReadLocalValue(SourceObjectProperty) != DependencyProperty.UnsetValue;
            m_source = m_associatedObject == null ? null : isSourceSet ? SourceObject : m_associatedObject;
            if (m_source == null || string.IsNullOrEmpty(EventName))
            {
                return;
            }

            m_event = m_source.GetType().GetEvent(EventName)
                ?? throw new ArgumentException($"{m_source.GetType()} has no event {EventName}.");
            m_handler = Delegate.CreateDelegate(m_event.EventHandlerType, this, s_onEvent);
            m_event.AddEventHandler(m_source, m_handler);
        }

        private void OnEvent(object sender, EventArgs e)
        {
            foreach (var action in Actions.OfType<ITriggerAction>().ToArray())
            {
                action.CallInvoke(e);
            }
        }
    }

    /// <summary>The XAML attachment of behaviors and triggers to an element.</summary>
    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "ShadowBehaviors", typeof(AttachedCollection<IAttachedObject>), typeof(Interaction), new PropertyMetadata(null));

        private static readonly DependencyProperty TriggersProperty = DependencyProperty.RegisterAttached(
            "ShadowTriggers", typeof(TriggerCollection), typeof(Interaction), new PropertyMetadata(null));

        public static AttachedCollection<IAttachedObject> GetBehaviors(DependencyObject obj)
        {
            var behaviors = (AttachedCollection<IAttachedObject>)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new AttachedCollection<IAttachedObject>();
                behaviors.Attach(obj);
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }

        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            var triggers = (TriggerCollection)obj.GetValue(TriggersProperty);
            if (triggers == null)
            {
                // Set as the element's value so the triggers inherit its DataContext.
                triggers = new TriggerCollection(obj);
                obj.SetValue(TriggersProperty, triggers);
            }
            return triggers;
        }
    }

    /// <summary>An element's event triggers; each added one is attached to the element.</summary>
    public sealed class TriggerCollection : FreezableCollection<EventTrigger>
    {
        private readonly DependencyObject m_owner;

        public TriggerCollection()
        {
        }

        internal TriggerCollection(DependencyObject owner)
        {
            m_owner = owner;
            ((INotifyCollectionChanged)this).CollectionChanged += (s, e) =>
            {
                foreach (var trigger in e.NewItems?.Cast<EventTrigger>() ?? Enumerable.Empty<EventTrigger>())
                {
                    trigger.Attach(m_owner);
                }
            };
        }

        protected override Freezable CreateInstanceCore()
        {
            return new TriggerCollection();
        }
    }
}
