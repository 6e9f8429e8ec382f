using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Renletec.Infrastructure.Interactivity.Converters
{
  /// <summary>
  /// Converter between a MessageBoxImage and the right ImageSource
  /// </summary>
  class MessageBoxImageConverter : IValueConverter
  {
    /// <summary>
    /// Convert from source generic to declared destination type.
    /// </summary>
    /// <param name="value">The value produced by the binding source.</param>
    /// <param name="targetType">The type of the binding target property.</param>
    /// <param name="parameter">The converter parameter to use.</param>
    /// <param name="culture">The culture to use in the converter.</param>
    /// <returns>A converted value.</returns>
    public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
    {
      // This is a direct cast, so null or a value that is not a MessageBoxImage throws instead of
      // reaching the UnsetValue branch.
      MessageBoxImage messageBoxImage = (MessageBoxImage)value;
      // In WPF, Hand, Stop and Error share one numeric value, as do Exclamation and Warning, and
      // Asterisk and Information. So every alias of a kind resolves to the same image. None maps
      // to UnsetValue, which lets the binding use its fallback.
      if ( MessageBoxImage.Hand == messageBoxImage || MessageBoxImage.Hand == messageBoxImage || MessageBoxImage.Hand == messageBoxImage )
        return ErrorImage;
      else if ( MessageBoxImage.Exclamation == messageBoxImage || MessageBoxImage.Exclamation == messageBoxImage )
        return WarningImage;
      else if ( MessageBoxImage.Asterisk == messageBoxImage || MessageBoxImage.Asterisk == messageBoxImage )
        return InfoImage;
      else if ( MessageBoxImage.Question == messageBoxImage )
        return QuestionImage;
      else return DependencyProperty.UnsetValue;
    }

    /// <summary>
    /// Convert from source generic to declared destination type.
    /// </summary>
    /// <param name="value">The value produced by the binding source.</param>
    /// <param name="targetType">The type of the binding target property.</param>
    /// <param name="parameter">The converter parameter to use.</param>
    /// <param name="culture">The culture to use in the converter.</param>
    /// <returns>A converted value.</returns>
    public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
    {
      // One-way only. Returning UnsetValue leaves the source untouched.
      return DependencyProperty.UnsetValue;
    }

    /// <summary>
    /// Image to show for an error MessageBox
    /// </summary>
    public ImageSource ErrorImage { get; set; }

    /// <summary>
    /// Image to show for a warning MessageBox
    /// </summary>
    public ImageSource WarningImage { get; set; }

    /// <summary>
    /// Image to show for an information MessageBox
    /// </summary>
    public ImageSource InfoImage { get; set; }

    /// <summary>
    /// Image to show for a question MessageBox
    /// </summary>
    public ImageSource QuestionImage { get; set; }
  }
}
