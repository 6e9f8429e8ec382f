using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Renletec.Module.Digitizer.Converters
{
    /// <summary>
    /// Shows a measurement's creation date and time in the culture's short form; no date gives an
    /// empty text.
    /// </summary>
    internal class MeasurementDateToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime? date = value as DateTime?;
            return date == null ? string.Empty : date.Value.ToString("g", culture ?? CultureInfo.CurrentCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
