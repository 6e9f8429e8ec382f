using System;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Data;
using Renletec.DAL;
using Renletec.Common.Utility;

namespace Renletec.Infrastructure.Converters
{
    public enum ClientNameFormat
    {
        Short = 0,
        Long,
        Scrambled,
        // The names the modules use: the first and last name in full (as opposed to scrambled),
        // the client's name (a client holds no company), and the addressed full name with
        // salutation and title.
        Full = Short,
        NameOrCompany = Short,
        FullName = Long,
        Center = Long
    }

    /// <summary>
    /// Provides conversion from a <see cref="ClientEntity"/> instance into a string.
    /// </summary>
    public class ClientNameConverter : IValueConverter
    {
        #region Constants

        /// <summary>
        /// Scrambled mode keeps at most three upper-case letters of each name part, e.g. "Johnson"
        /// gives "JOH".
        /// </summary>
        private const int kScrambleLen = 3; // maximum lenght of first and last name in scrambled name mode

        #endregion

        #region Public methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ClientEntity client = (value as ClientEntity);
            if (client == null) return GetFallbackValue();

            m_builder.Clear();
            switch (Format)
            {
                case ClientNameFormat.Scrambled:
                    if (!String.IsNullOrWhiteSpace(client.FirstName))
                    {
                        string name = client.FirstName.Trim().ToUpper();
                        m_builder.AppendString(name.Substring(0, Math.Min(kScrambleLen, name.Length)));
                    }
                    if (!String.IsNullOrWhiteSpace(client.LastName))
                    {
                        string name = client.LastName.Trim().ToUpper();
                        m_builder.AppendString(name.Substring(0, Math.Min(kScrambleLen, name.Length)));
                    }
                    break;

                case ClientNameFormat.Long:
                    // Long format puts salutation and title before the first and last name.
                    m_builder.AppendString((client.Salutation ?? String.Empty).Trim()); // otherwise the space creates an empty title
                    m_builder.AppendString((client.Title ?? String.Empty).Trim());
                    goto default;

                case ClientNameFormat.Short:
                default:
                    m_builder.AppendString((client.FirstName ?? String.Empty).Trim());
                    m_builder.AppendString((client.LastName ?? String.Empty).Trim());
                    break;
            }

            // The new-record marker is only added to a non-empty name, so an empty name still
            // yields the fallback alone.
            if (m_builder.Length != 0 && AppendFallbackOnNew && client.IsNew)
                m_builder.AppendFormat(" [{0}]", FallbackValue);

            // A blank fallback gives UnsetValue, letting the binding's own fallback apply.
            if (m_builder.Length == 0) return GetFallbackValue();
            return m_builder.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }

        #endregion Public methods

        #region Public properties

        /// <summary>
        /// Gets or sets the name format.
        /// </summary>
        public ClientNameFormat Format { get; set; }

        /// <summary>
        /// Gets or sets the fallback value to use if the source value is null.
        /// </summary>
        public string FallbackValue { get; set; }

        /// <summary>
        /// Gets or sets whether to append fallback value if the client instance is new.
        /// </summary>
        public bool AppendFallbackOnNew { get; set; }

        #endregion Public properties

        #region Private methods

        private object GetFallbackValue()
        {
            if (String.IsNullOrWhiteSpace(FallbackValue)) return DependencyProperty.UnsetValue;
            return FallbackValue;
        }

        #endregion Private methods

        private StringBuilder m_builder = new StringBuilder();
    }
}
