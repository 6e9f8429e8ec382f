/*
 * Turns a PrintHardness value, or a string holding one of its member names, into localized display
 * text from the Strings resources for one-way bindings. Convert first normalizes the input through
 * ToPrintHardness and then picks the text in a switch; ConvertBack leaves the source untouched.
 */
using System;
using System.Windows.Data;

using Renletec.Infrastructure.Interactivity.Resources;
using Rig.Interop.Core.Model;

namespace Renletec.Infrastructure.Interactivity.Converters
{
  /// <summary>
  /// Converter from <see cref="PrintHardness"/> to <see cref="String"/>.
  /// </summary>
  public class PrintHardnessToStringConverter : IValueConverter
  {
    /// <inheritdoc />
    public object Convert(
      object value,
      Type targetType,
      object parameter,
      System.Globalization.CultureInfo culture )
    {
      // Null, other types and unparsable strings yield UnsetValue, so WPF falls back to the
      // target's fallback or default value instead of showing text.
      if ( !ToPrintHardness( value, out PrintHardness hardness ) )
        return System.Windows.DependencyProperty.UnsetValue;

      switch ( hardness )
      {
        case PrintHardness.VerySoft: return Strings.ID_PRINTHARDNESS_VERYSOFT;
        case PrintHardness.Soft: return Strings.ID_PRINTHARDNESS_SOFT;
        case PrintHardness.Normal: return Strings.ID_PRINTHARDNESS_NORMAL;
        case PrintHardness.Hard: return Strings.ID_PRINTHARDNESS_HARD;
        case PrintHardness.VeryHard: return Strings.ID_PRINTHARDNESS_VERYHARD;
        // Reached by a value that names no member, for example a numeric string accepted by
        // Enum.TryParse or an undefined integer cast to the enum.
        default: throw new ArgumentOutOfRangeException( "value" );
      }
    }

    /// <inheritdoc />
    public object ConvertBack(
      object value,
      Type targetType,
      object parameter,
      System.Globalization.CultureInfo culture )
    {
      return Binding.DoNothing;
    }

    private static bool ToPrintHardness( object value, out PrintHardness hardness )
    {
      // Extract hardness value.
      if ( value is PrintHardness )
      {
        hardness = (PrintHardness)value;
        return true;
      }

      // Extract enum name.
      if ( value is String )
      {
        // The parse is case-sensitive: "Soft" parses, "soft" does not.
        return Enum.TryParse( (string)value, out hardness );
      }

      // Unsupported value type.
      hardness = PrintHardness.Normal;
      return false;
    }
  }
}
