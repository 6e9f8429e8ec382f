/*
 * Picks the button row template for a message box from its view model's Buttons value.
 * Non-MessageBoxViewModel items and the OK case share OKTemplate.
 */
using Renletec.BA.Common.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Renletec.BA.Common.Converters
{
    public class MessageBoxButtonSelector : DataTemplateSelector
    {
        /// <summary>
        /// A template property left unassigned makes SelectTemplate return null for its case.
        /// </summary>
        public DataTemplate OKTemplate { get; set; }
        public DataTemplate OKCancelTemplate { get; set; }
        public DataTemplate YesNoTemplate { get; set; }
        public DataTemplate YesNoCancelTemplate { get; set; }
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is not MessageBoxViewModel viewModel)
            {
                // This also covers a null item, because a pattern match fails on null.
                return OKTemplate;
            }

            if (viewModel.Buttons == MessageBoxButton.OKCancel)
            {
                return OKCancelTemplate;
            }
            else if (viewModel.Buttons == MessageBoxButton.YesNo)
            {
                return YesNoTemplate;
            }
            else if (viewModel.Buttons == MessageBoxButton.YesNoCancel)
            {
                return YesNoCancelTemplate;
            }
            else
            {
                // Handles MessageBoxButton.OK and any value not matched above.
                return OKTemplate;
            }
        }
    }
}
