/*
 * Builds the export file name text for an ExportViewModel: an optional client name, then the
 * client id and the order id. The constructor decides once whether the name is included and in
 * which format. Convert then reuses one StringBuilder, which it clears on each call.
 */
using Renletec.Common.Utility;
using Renletec.DAL;
using Renletec.Infrastructure.Converters;
using Renletec.Module.MC.Client.ViewModels;
using System;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Data;

namespace Renletec.Module.MC.Client.Converters
{
    class ExportFileNameSEConverter : IValueConverter
    {
        #region ctor
        /// <summary>
        /// NoName, and None, which has the same value, leave m_nameConverter null, so Convert
        /// writes only the ids. Any other mode picks the matching ClientNameFormat, with Scrambled
        /// as the only special case.
        /// </summary>
        public ExportFileNameSEConverter(ClientNameMode nameMode)
        {
            if (nameMode != ClientNameMode.NoName)
            {
                m_nameConverter = new ClientNameConverter();
                if (nameMode == ClientNameMode.Scrambled)
                {
                    m_nameConverter.Format = ClientNameFormat.Scrambled;
                }
                else
                {
                    m_nameConverter.Format = ClientNameFormat.Full;
                }
            }
        }
        #endregion

        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ExportViewModel exportVM = value as ExportViewModel;
            if (exportVM == null)
            {
                // Any other value, null included, throws here rather than producing an empty name.
                throw new InvalidCastException("can't cast value to ExportViewModel");
            }
            // The builder is shared across calls, so clearing it drops the text left by the
            // previous conversion.
            m_builder.Clear();
            if (m_nameConverter != null)
            {
                object name = m_nameConverter.Convert(exportVM.Context.Client, typeof(string), null, null);
                // An UnsetValue result means no name could be produced; the ids are still appended
                // after this block.
                if (!DependencyProperty.UnsetValue.Equals(name))
                {
                    m_builder.Append(name.ToString());
                }

            }
            // Both ids go through the AppendString helper, each passed with '_'.
            m_builder.AppendString(exportVM.Context.Client.Id, '_');
            m_builder.AppendString(exportVM.Context.Order.Id, '_');

            return m_builder.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter is meant only for one-way bindings.
            throw new NotImplementedException();
        }
        #endregion

        #region fields
        private readonly StringBuilder m_builder = new StringBuilder();
        private ClientNameConverter m_nameConverter;
        #endregion
    }
}
