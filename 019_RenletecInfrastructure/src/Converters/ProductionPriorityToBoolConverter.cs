/*
 * Reports whether a production priority is above zero. The value is converted to an int with
 * NumericConvertor, and a value that does not convert counts as false.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Renletec.Common.Utility;

namespace Renletec.Infrastructure.Converters
{
    public class ProductionPriorityToBoolConverter : IValueConverter
	{
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // For example, a priority of 2 gives true, while 0, a negative number or a value that
            // cannot convert gives false.
            var priority = m_convertor.Convert(value);
            if (priority == null || !priority.HasValue) return false;
            return priority.Value > 0;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
		{
			return DependencyProperty.UnsetValue;
		}

        private NumericConvertor<int> m_convertor = new NumericConvertor<int>();
	}
}
