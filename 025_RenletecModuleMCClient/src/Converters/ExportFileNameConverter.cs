using Renletec.Common.Utility;
using Renletec.Module.MC.Client.ViewModels;
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;

namespace Renletec.Module.MC.Client.Converters
{
    /// <summary>
    /// Builds an export file name from the subscriber id and the id of the exported order, joined
    /// with an underscore: the export gathers the productions of many clients.
    /// </summary>
    class ExportFileNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ExportViewModel exportVM = value as ExportViewModel;
            if (exportVM == null)
            {
                throw new InvalidCastException("can't cast value to ExportViewModel");
            }

            return new StringBuilder()
                .AppendString(exportVM.RegistrationInfo.Subscriber.Id, '_')
                .AppendString(exportVM.Order.Id, '_')
                .ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
