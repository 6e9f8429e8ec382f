/*
 * Inserts a bound value's string form into StringFormat; with "[{0}]" the value 5 becomes "[5]".
 * Null stays null and ConvertBack returns UnsetValue.
 */
using System;
using System.Windows.Data;

namespace Renletec.Common.Utility.Windows.Converters
{
    /// <summary>
    /// Convert the string on based on a format string.
    /// </summary>
    public class StringFormatDecorationConverter : IValueConverter
    {
        // Properties

        /// <summary>
        /// Gets/Sets format string
        /// Default empty
        /// </summary>
        public string StringFormat { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            // Without a format, the original object is returned rather than its string form.
            if (string.IsNullOrEmpty(StringFormat))
            {
                return value;
            }

            // ToString runs before formatting, so a specifier such as {0:N2} is applied to a
            // string and has no numeric effect, and the culture argument is not used.
            return string.Format(StringFormat, value.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
