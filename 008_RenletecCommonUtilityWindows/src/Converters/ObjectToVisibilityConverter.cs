using System;
using System.Windows;
using System.Globalization;
using System.Windows.Data;

namespace Renletec.Common.Utility.Windows.Converters
{
    /// <summary>
    /// Converts a value to a <see cref="Visibility"/> by comparing it with the converter parameter.
    /// </summary>
    public class ObjectToVisibilityConverter : IValueConverter
    {
        // Variables

        /// <summary>
        /// Return value if check is false.
        /// </summary>
        public Visibility FalseVisibility { get; set; } = Visibility.Collapsed;
        /// <summary>
        /// Return value if check is true.
        /// </summary>
        public Visibility TrueVisibility { get; set; }

        /// <summary>
        /// Compares the bound value with ConverterParameter. The check is one-way: ConvertBack
        /// gives no value back to the source.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // object.Equals needs matching runtime types for boxed values, so a string parameter
            // from XAML never equals an int value of 1.
            return object.Equals(value, parameter) ? TrueVisibility : FalseVisibility;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
