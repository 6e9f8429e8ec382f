/*
 * Formats an Address as one line of text for one-way WPF binding. The street comes first, then the
 * zip, city and, if IncludeCountry is set, the country, each added through the AppendString
 * helper. Converting back is not supported.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Data;
using Renletec.DAL;
using Renletec.Common.Utility;

namespace Renletec.Infrastructure.Converters
{
    public class AddressConverter : IValueConverter
	{
        /// <summary>
        /// One builder is reused for every call and cleared at the start of Convert, so each result
        /// starts from an empty buffer.
        /// </summary>
        private readonly StringBuilder m_builder = new StringBuilder();

        public AddressConverter()
        {
            IncludeCountry = true;
        }

        public bool IncludeCountry { get; set; }

        #region IValueConverter Members

        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            Address val = (value as Address);
            // Anything that is not an Address, null included, returns UnsetValue so the binding
            // falls back to its own fallback value.
            if (val == null) return DependencyProperty.UnsetValue;

            m_builder.Clear();
            m_builder.Append(val.Street);
            m_builder.AppendString(val.Zip, ", ");
            m_builder.AppendString(val.City, ' ');
            // IncludeCountry is set to true in the constructor; setting it to false in XAML leaves
            // the country out.
            if (IncludeCountry) m_builder.AppendString(val.Country, ", ");
            return m_builder.ToString();
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }

        #endregion IValueConverter Members
	}
}
