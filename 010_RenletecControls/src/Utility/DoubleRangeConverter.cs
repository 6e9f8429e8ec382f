using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Renletec.Controls.Utility
{
    /// <summary>
    /// Maps a number of the input range linearly onto the output range (Convert) and back
    /// (ConvertBack). Text, as an editor gives it, is read in the binding's culture first.
    /// </summary>
    public class DoubleRangeConverter : IValueConverter
    {
        public double InputMinimum { get; set; }

        public double InputMaximum { get; set; }

        public double OutputMinimum { get; set; }

        public double OutputMaximum { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Map(value, culture, InputMinimum, InputMaximum, OutputMinimum, OutputMaximum);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Map(value, culture, OutputMinimum, OutputMaximum, InputMinimum, InputMaximum);
        }

        private static object Map(object value, CultureInfo culture, double fromMinimum, double fromMaximum,
                                  double toMinimum, double toMaximum)
        {
            double number;
            if (value is string text)
            {
                if (!double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, culture, out number))
                    return DependencyProperty.UnsetValue;
            }
            else if (value is double d)
            {
                number = d;
            }
            else
            {
                return DependencyProperty.UnsetValue;
            }

            // An empty source range maps everything to the start of the target range.
            if (fromMaximum == fromMinimum)
                return toMinimum;
            return toMinimum + (number - fromMinimum) * (toMaximum - toMinimum) / (fromMaximum - fromMinimum);
        }
    }
}
