/*
 * Trims leading and trailing white space from strings in both binding directions, so "  ab "
 * becomes "ab". Null and non-string values pass through unchanged.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace Renletec.Common.Utility.Windows.Converters
{
    /// <summary>
    /// Trim string before update source.
    /// </summary>
    public class TrimStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string)
            {
                return ((string)value).Trim();
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string)
            {
                return ((string)value).Trim();
            }
            return value;
        }
    }
}
