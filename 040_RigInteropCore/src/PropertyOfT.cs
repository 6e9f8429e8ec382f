using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using Renletec.Common.Utility;


namespace Rig.Interop.Core
{
    /// <summary>
    /// Typed property that forwards native change callbacks to INotifyPropertyChanged subscribers.
    /// </summary>
    public abstract class Property<T> : Property, INotifyPropertyChanged, ITypedValue<T>
    {
        /// <summary>
        /// Occurs when the value of a property has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // The native callback is attached only for the first subscriber and detached after the
            // last, so the COM side holds at most one registration. The count check and the
            // increment are not one atomic step.
            add
            {
                if (!Disposed && m_propertyChangedSubscribers == 0)
                {
                    GetComInterface<IPropertyEvents>()?.AttachPropertyChanged(m_comPropertyChanged);
                }
                Interlocked.Increment(ref m_propertyChangedSubscribers);
                m_propertyChangedHandler += value;
            }
            remove
            {
                m_propertyChangedHandler -= value;
                if (!Disposed && Interlocked.Decrement(ref m_propertyChangedSubscribers) == 0)
                {
                    GetComInterface<IPropertyEvents>()?.DetachPropertyChanged(m_comPropertyChanged);
                }
            }
        }


        /// <summary>
        /// The estimated property value.
        /// </summary>
        public abstract T Value { get; set; }


        /// <summary>
        /// Notifies the listeners that the value of a property has changed.
        /// </summary>
        /// <param name="propertyName">The name of the property. By default the compiler will 
        /// fill the correct value.</param>
        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            m_propertyChangedHandler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        /// <summary>
        /// Override of ToString().
        /// </summary>
        /// <returns>Returns the string representation of the value.</returns>
        public override string ToString()
        {
            // Throws if Value is null, for example a string property with no value.
            return Value.ToString();
        }


        protected override void Dispose(bool disposing)
        {
            // Detaches the native callback if subscribers remain, before the base releases the
            // interface.
            if (disposing && !Disposed && m_propertyChangedSubscribers != 0)
            {
                GetComInterface<IPropertyEvents>()?.DetachPropertyChanged(m_comPropertyChanged);
            }

            base.Dispose(disposing);
        }


        protected virtual void OnComPropertyChanged()
        {
            NotifyPropertyChanged(nameof(Value));
        }


        protected Property()
        {
            // The delegate is stored in a field so it stays reachable while native code may call
            // it.
            m_comPropertyChanged = OnComPropertyChanged;
        }


        /// <summary>
        /// Implicit conversion reads Value through COM on each use and throws on a null property.
        /// </summary>
        public static implicit operator T(Property<T> property)
        {
            return property.Value;
        }


        private readonly PropertyChangedDelegate m_comPropertyChanged;


        private PropertyChangedEventHandler m_propertyChangedHandler;


        private int m_propertyChangedSubscribers;
    }
}
