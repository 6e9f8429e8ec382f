using System;
using System.Windows.Data;

using Rig.Interop.Core.Model;

namespace Renletec.Infrastructure.Interactivity.Converters
{
  /// <summary>
  /// Converter from <see cref="PrintHardness"/> to <see cref="int"/> and vice versa.
  /// </summary>
  public class PrintHardnessToIntConverter : IValueConverter
  {
    /// <inheritdoc />
    public object Convert(
      object value,
      Type targetType,
      object parameter,
      System.Globalization.CultureInfo culture )
    {
      if ( value == null )
        return System.Windows.DependencyProperty.UnsetValue;

      // A non-null value must be a boxed PrintHardness. Any other type throws
      // InvalidCastException.
      return (int)( (PrintHardness)value );
    }

    /// <inheritdoc />
    public object ConvertBack(
      object value,
      Type targetType,
      object parameter,
      System.Globalization.CultureInfo culture )
    {
      // Source type is int.
      int sourceValue = System.Convert.ToInt32( value );

      // Verify data.
      if ( !Enum.IsDefined( typeof( PrintHardness ), sourceValue ) )
      {
        // Undefined numbers leave the source unchanged instead of storing an out-of-range enum.
        // Null converts to 0 and is checked like any other number.
        return Binding.DoNothing;
      }

      // Return.
      return (PrintHardness)sourceValue;
    }
  }
}
