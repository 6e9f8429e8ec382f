/*
 * Reacts to focus landing on a TextBox, an editable ComboBox or an enabled DatePicker within the
 * element. Depending on the focused element's MoveToLastOnFocus value, it either selects all of
 * the text or places the caret after it.
 */
using System.Windows;
using System.Windows.Controls;

using Microsoft.Xaml.Behaviors;

namespace Renletec.Common.Utility.Windows.Behaviors
{
    /// <summary>
    /// Select the content of an editable control when gets the focus.
    /// </summary>
    public class SelectTextOnFocusBehavior : Behavior<FrameworkElement>
    {
        /// <inheritdoc cref="OnAttached" />
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.GotFocus += AssociatedObject_GotFocus;
        }

        /// <inheritdoc cref="OnDetaching" />
        protected override void OnDetaching()
        {
            AssociatedObject.GotFocus -= AssociatedObject_GotFocus;
            base.OnDetaching();
        }

        private void AssociatedObject_GotFocus(object sender, RoutedEventArgs e)
        {
            // OriginalSource is the element that actually took focus, which may be a descendant
            // because GotFocus bubbles.
            ExecuteSelection(e.OriginalSource);
        }

        private void ExecuteSelection(object target)
        {
            // MoveToLastOnFocus set to true places the caret after the text; otherwise all text is
            // selected.
            bool selectAll = !(target as DependencyObject).GetMoveToLastOnFocus();
            if (target is TextBox textBox)
            {
                if (!textBox.IsReadOnly)
                {
                    SelectText(textBox, selectAll);
                }
            }
            else if (target is ComboBox combo)
            {
                if (!combo.IsReadOnly && combo.IsEditable)
                {
                    // The editable text lives in a template part found by name; a template without
                    // that part yields null, which SelectText ignores.
                    var textbox = combo.Template.FindName("PART_EditableTextBox", combo) as TextBox;
                    SelectText(textbox, selectAll);
                }
            }
            else if (target is DatePicker datePicker)
            {
                if (datePicker.IsEnabled)
                {
                    var textbox = datePicker.Template.FindName("PART_TextBox", datePicker) as TextBox;
                    SelectText(textbox, selectAll);
                }
            }
        }

        private void SelectText(TextBox textBox, bool select)
        {
            if (textBox == null)
            {
                return;
            }

            if (select)
            {
                textBox.SelectAll();
            }
            else
            {
                // Places the caret past the end instead of selecting; for the text "abc",
                // SelectionStart is set to 4.
                textBox.SelectionStart = textBox.Text.Length + 1;
            }
        }
    }
}
