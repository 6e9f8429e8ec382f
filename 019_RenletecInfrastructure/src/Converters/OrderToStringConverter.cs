/*
 * Shows an order's Id, or FallbackValue when the value is not an order. With UseFallbackOnNew set,
 * a new order also shows FallbackValue. A blank FallbackValue turns into UnsetValue.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Renletec.DAL;

namespace Renletec.Infrastructure.Converters
{
    public class OrderToStringConverter : IValueConverter
	{
        #region Public methods

		public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
		{
			OrderEntity val = (value as OrderEntity);
			if (val == null) return GetFallbackValue();
            // This check only runs for real orders, so a new order shows its Id unless
            // UseFallbackOnNew is true.
            if (val.IsNew && UseFallbackOnNew) return GetFallbackValue();
			// The Id is returned as it is, and the binding target turns it into display text.
			return val.Id;
		}

		public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
		{
			return DependencyProperty.UnsetValue;
		}

        #endregion

        #region Public properties

        public string FallbackValue { get; set; }
        public bool UseFallbackOnNew { get; set; }

        #endregion

        #region Private methods

        private object GetFallbackValue()
        {
            // Null, empty or whitespace fallbacks become UnsetValue, so the binding's own
            // FallbackValue applies.
            if (String.IsNullOrWhiteSpace(FallbackValue)) return DependencyProperty.UnsetValue;
            return FallbackValue;
        }

        #endregion
	}
}
