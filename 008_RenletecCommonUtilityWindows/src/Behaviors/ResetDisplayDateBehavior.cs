/*
 * Sets a DatePicker's DisplayDate to the current date whenever its SelectedDate becomes empty, so
 * the calendar no longer opens on the cleared date's month. Both subscriptions are removed on
 * Unloaded or on detaching.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Microsoft.Xaml.Behaviors;

namespace Renletec.Common.Utility.Windows.Behaviors
{
    /// <summary>
    /// Reset <see cref="DatePicker"/> display date on clear value.
    /// </summary>
    public class ResetDisplayDateBehavior : Behavior<DatePicker>
    {
        /// <inheritdoc cref="OnAttached" />
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.SelectedDateChanged += AssociatedObject_SelectedDateChanged;
            AssociatedObject.Unloaded += AssociatedObject_Unloaded;
        }

        /// <inheritdoc cref="OnDetaching" />
        protected override void OnDetaching()
        {
            DetachEvents();
            base.OnDetaching();
        }

        private void AssociatedObject_Unloaded(object sender, RoutedEventArgs e)
        {
            // Nothing subscribes the handlers again, so after unloading the picker no longer
            // resets its display date even if loaded again.
            DetachEvents();
        }

        private void AssociatedObject_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!AssociatedObject.SelectedDate.HasValue)
            {
                AssociatedObject.DisplayDate = DateTime.Now;
            }
        }

        private void DetachEvents()
        {
            // Removing handlers already removed by an earlier unload has no effect, so OnDetaching
            // can safely call this again.
            if (AssociatedObject == null)
            {
                return;
            }

            AssociatedObject.SelectedDateChanged -= AssociatedObject_SelectedDateChanged;
            AssociatedObject.Unloaded -= AssociatedObject_Unloaded;
        }
    }
}
