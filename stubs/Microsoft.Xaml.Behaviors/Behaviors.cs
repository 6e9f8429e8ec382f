// Stand-in for Microsoft.Xaml.Behaviors.Wpf (not served by any registry here), written from the
// tree's behaviors and actions (008, 020, 041, 046): each is attached to one object of type T,
// gets OnAttached and OnDetaching around that, and an action can be switched off with IsEnabled.
using System;
using System.Windows;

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
    /// An action run by a trigger on the object it is attached to; it attaches and detaches the
    /// way a behavior does.
    /// </summary>
    public abstract class TriggerAction<T> : Behavior<T> where T : DependencyObject
    {
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register(
            nameof(IsEnabled), typeof(bool), typeof(TriggerAction<T>), new PropertyMetadata(true));

        public bool IsEnabled
        {
            get => (bool)GetValue(IsEnabledProperty);
            set => SetValue(IsEnabledProperty, value);
        }

        protected abstract void Invoke(object parameter);
    }
}
