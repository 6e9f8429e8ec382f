/*
 * Joins the values of a multi-binding into one string. Each non-null value is added through
 * AppendString after ToString, and the converter is one-way.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Data;
using Renletec.Common.Utility;

namespace Renletec.Infrastructure.Converters
{
    /// <summary>
    /// Provides conversion from multiple values into a string.
    /// </summary>
    public class MultiStringConverter : IMultiValueConverter
    {
        #region Public methods

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A null array gives UnsetValue, so the binding shows its fallback.
            if (values == null)
                return DependencyProperty.UnsetValue;

            m_builder.Clear();
            foreach (var val in values)
            {
                // Null entries, such as bindings that have not resolved yet, are skipped and do
                // not break the join.
                if (val == null) continue;
                m_builder.AppendString(val.ToString());
            }

            // If every value was null or produced no text, UnsetValue is returned rather than an
            // empty string.
            if (m_builder.Length == 0)
                return DependencyProperty.UnsetValue;
            return m_builder.ToString();
        }

        /// <summary>
        /// Converting back is not supported; a null result tells the binding that no source values
        /// are produced.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion

        /// <summary>
        /// Shared buffer, cleared at the start of each Convert call.
        /// </summary>
        private readonly StringBuilder m_builder = new StringBuilder();
    }
}
