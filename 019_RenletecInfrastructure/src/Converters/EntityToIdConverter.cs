/*
 * Turns a saved client, order or production entity into its formatted id text, using a format
 * string for each entity type from the shared Format resources. A new entity or any other value
 * yields UnsetValue, so the binding shows its fallback instead.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Renletec.Common.Resources;
using Renletec.DAL;

namespace Renletec.Infrastructure.Converters
{
    /// <summary>
    /// Provides conversion from database record IDs into strings.
    /// </summary>
    public class EntityToIdConverter : IValueConverter
    {
        #region Public methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The type checks run in order, and the first match decides which format is used.
            if (value is ClientEntity)
            {
                ClientEntity val = (ClientEntity)value;
                // A new entity gets no id text. It falls through to the UnsetValue at the end.
                if (!val.IsNew)
                    return string.Format(Format.ID_FMT_CLIENT_ID, val.Id);
            }
            else if (value is OrderEntity)
            {
                OrderEntity val = (OrderEntity)value;
                if (!val.IsNew)
                    return string.Format(Format.ID_FMT_ORDER_ID, val.Id);
            }
            else if (value is ProductionEntity)
            {
                ProductionEntity val = (ProductionEntity)value;
                if (!val.IsNew)
                    return string.Format(Format.ID_FMT_PRODUCTION_ID, val.Id);
            }

            // This return is reached for null, for unknown types and for new entities of the three
            // known types.
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }

        #endregion Public methods
    }
}
