/*
 * Formats the export list summary text from two bound values: a search result provider and an
 * optional estimate count. Text is produced only when the provider has a nonzero result count of
 * production search items. Otherwise UnsetValue is returned so the binding falls back.
 */
using Renletec.Common.Utility;
using Renletec.DAL;
using Renletec.Infrastructure;
using Renletec.Module.MC.Client.Resources;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;

namespace Renletec.Module.MC.Client.Converters
{
    class SearchListCountConverter : IMultiValueConverter
    {
        #region IValueConverter Members
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Fewer than two values means the multi-binding is incomplete, so nothing is shown.
            if (values == null || values.Length < 2)
            {
                return DependencyProperty.UnsetValue;
            }

            m_builder.Clear();
            var rp = values[0] as ISearchResultProvider;
            // Results of any other item type produce no text, even when their count is nonzero.
            if (rp != null && rp.ResultCount != 0 && rp.CurrentResults is IEnumerable<ProductionSearchItem>)
            {
                m_builder.AppendFormat(Formats.ID_FMT_EXPORT_LIST_COUNT, rp.ResultCount);
                // The estimate is optional. With 120 results and 80 as the estimate, both
                // formatted parts appear, joined by "; ". A null or non-int second value keeps
                // only the first part.
                int? count = values[1] as int?;
                if (count.HasValue)
                {
                    m_builder.AppendString(string.Format(Formats.ID_FMT_EXPORT_ESTIMATE_COUNT, count.Value), "; ");
                }
            }

            // An empty builder means the condition above failed, so the caller gets UnsetValue
            // instead of an empty string.
            if (m_builder.Length == 0)
            {
                return DependencyProperty.UnsetValue;
            }

            return m_builder.ToString();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Returns one UnsetValue per target type, so no source is written back.
            return Enumerable.Repeat<object>(DependencyProperty.UnsetValue, targetTypes.Length).ToArray();
        }
        #endregion

        #region fields
        private StringBuilder m_builder = new StringBuilder();
        #endregion
    }
}
