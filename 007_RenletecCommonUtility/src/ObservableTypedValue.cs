/*
 * Overrides Value so that each real change raises PropertyChanged for Value, while the value
 * itself stays in the TypedValue base.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Renletec.Common.Utility
{
    /// <summary>
    /// A typed value that tells bindings when Value changes.
    /// </summary>
    public class ObservableTypedValue<T> : TypedValue<T>, INotifyPropertyChanged
    {
        /// <summary>
        /// Made once per T and reused, since the property name never changes.
        /// </summary>
        private static readonly PropertyChangedEventArgs kValueArgs = PropertyExtensions.CreateEventArgs<ObservableTypedValue<T>>(m => m.Value);

        public ObservableTypedValue()
        {
        }

        public ObservableTypedValue(T value) : base(value)
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public override T Value
        {
            get => base.Value;
            set
            {
                // An equal value, by T's default comparer, leaves the value as it is and raises no
                // event.
                if (EqualityComparer<T>.Default.Equals(base.Value, value))
                    return;
                base.Value = value;
                PropertyChanged?.Invoke(this, kValueArgs);
            }
        }
    }
}
