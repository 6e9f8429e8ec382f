using System.Windows;
using System.Windows.Controls;
using Renletec.Infrastructure.Interactivity.ViewModels;

namespace Renletec.Infrastructure.Interactivity.Converters
{
  /// <summary>
  /// Data template who select which template to use depending of the MessageBoxButton inside the MessageboxViewModel
  /// </summary>
  class MessageBoxButtonSelector : DataTemplateSelector
  {
    /// <summary>
    /// DataTemplate for show the OK button
    /// </summary>
    public DataTemplate OKTemplate { get; set; }

    /// <summary>
    /// DataTemplate for show the OK/Cancel buttons
    /// </summary>
    public DataTemplate OKCancelTemplate { get; set; }

    /// <summary>
    /// DataTemplate for show the Yes/No buttons
    /// </summary>
    public DataTemplate YesNoTemplate { get; set; }

    /// <summary>
    /// DataTemplate for show the Yes/No/Cancel buttons
    /// </summary>
    public DataTemplate YesNoCancelTemplate { get; set; }

    /// <summary>
    /// Select the right template
    /// </summary>
    /// <param name="item">The item to manipulate in the DataTemplate</param>
    /// <param name="container">The container of the DataTemplate</param>
    /// <returns>The right decided DataTemplate</returns>
    public override DataTemplate SelectTemplate( object item, DependencyObject container )
    {
      // Anything that is not a MessageBoxViewModel, including null, gets the OK template.
      var viewModel = item as MessageBoxViewModel;
      if ( viewModel == null )
        return OKTemplate;

      if ( viewModel.Buttons == MessageBoxButton.OKCancel )
        return OKCancelTemplate;
      else if ( viewModel.Buttons == MessageBoxButton.YesNo )
        return YesNoTemplate;
      else if ( viewModel.Buttons == MessageBoxButton.YesNoCancel )
        return YesNoCancelTemplate;
      // MessageBoxButton.OK and any value not listed above fall back to the OK template.
      return OKTemplate;
    }
  }
}
