/*
 * Formats an optional integer count into the export-estimate message for a WPF binding, and puts
 * FallbackValue in place of the count when none is available.
 */
using System;
using System.Windows.Data;

namespace Renletec.Module.MC.Client.Converters
{
    internal class EstimateCountConverter : IValueConverter
    {
        #region Ctor
        public EstimateCountConverter()
        {
            FallbackValue = "?";
        }

        #endregion

        #region Properties
        public string FallbackValue { get; set; }
        #endregion

        #region IValueConverter Membrs

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The `as int?` cast gives null for null or any boxed non-int value, so 5 becomes "5"
            // in the message while null or a string gives "?" by default.
            var val = value as int?;
            return string.Format(Module.MC.Client.Resources.Formats.ID_FMT_EXPORT_ESTIMATE_COUNT,
                val.HasValue ? val.Value.ToString() : FallbackValue);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // UnsetValue tells the binding that no value comes back, so the conversion is one-way.
            return System.Windows.DependencyProperty.UnsetValue;
        }
        #endregion

    }
}
