/*
 * Base for objects that announce property changes, passing the changed property's name to any
 * attached PropertyChanged handlers.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using PropertyChangedEventHandler = System.ComponentModel.PropertyChangedEventHandler;
using INotifyPropertyChanged = System.ComponentModel.INotifyPropertyChanged;
using PropertyChangedEventArgs = System.ComponentModel.PropertyChangedEventArgs;

namespace Renletec.Common.Utility
{
    public abstract class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Both other overloads funnel through here, so a subclass override sees every
        /// notification; nothing is raised when no handler is attached.
        /// </summary>
        protected virtual void NotifyPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }

        /// <summary>
        /// When called with no argument from a property setter named Title, the compiler passes
        /// "Title" as propertyName.
        /// </summary>
        protected void NotifyPropertyChanged([CallerMemberName] String propertyName = "")
        {
            NotifyPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// The error flag makes any call to this overload fail to compile.
        /// </summary>
        [Obsolete("User PropertyExtensions.CreateEventArgs()", true)]
        protected void NotifyPropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            if (PropertyChanged != null)
            {
                var propertyName = PropertyExtensions.GetPropertyName(propertyExpression);
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

    }
}
