using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using Renletec.Module.Digitizer.ViewModels;

namespace Renletec.Module.Digitizer.Converters
{
    /// <summary>
    /// Names the device a measurement came from; Unknown and non-tag values give an empty text.
    /// </summary>
    internal class SourceTagToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            SourceTag? tag = value as SourceTag?;
            return tag == null || tag == SourceTag.Unknown ? string.Empty : tag.Value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
