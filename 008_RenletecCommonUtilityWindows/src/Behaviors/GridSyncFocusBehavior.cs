/*
 * When keyboard focus enters the DataGrid, sets its current item to the selected item, or moves
 * its view to the first item when nothing is selected.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace Renletec.Common.Utility.Windows.Behaviors
{
    /// <summary>
    /// Syncronize <see cref="DataGrid"/> current item when got focus.
    /// </summary>
    public class GridSyncFocusBehavior : Behavior<DataGrid>
    {
        /// <inheritdoc cref="OnAttached" />
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.IsKeyboardFocusWithinChanged += AssociatedObject_IsKeyboardFocusWithinChanged;
        }

        /// <inheritdoc cref="OnDetaching" />
        protected override void OnDetaching()
        {
            if (AssociatedObject != null)
            {
                AssociatedObject.IsKeyboardFocusWithinChanged -= AssociatedObject_IsKeyboardFocusWithinChanged;
            }

            base.OnDetaching();
        }

        private void AssociatedObject_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only focus arriving matters; focus leaving the grid changes nothing.
            if ((bool)e.NewValue)
            {
                // Focus gained while the left button is held, as during a click, leaves the
                // current item untouched.
                if (Mouse.LeftButton == MouseButtonState.Pressed)
                {
                    return;
                }

                if (AssociatedObject.SelectedItem == null)
                {
                    // An ICollectionView ItemsSource is moved directly, otherwise the grid's own
                    // Items view is used; on an empty view there is no first item to make current.
                    System.ComponentModel.ICollectionView view = (AssociatedObject.ItemsSource as System.ComponentModel.ICollectionView) ?? AssociatedObject.Items;
                    view?.MoveCurrentToFirst();
                }
                else
                {
                    AssociatedObject.CurrentItem = AssociatedObject.SelectedItem;
                }
            }
        }
    }
}
