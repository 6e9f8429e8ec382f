/*
 * Maps a set of export mode flags to a Visibility. An element is shown when the bound mode
 * contains the flags given as the converter parameter.
 */
using Renletec.MC.Common;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Renletec.Module.MC.Client.Converters
{
    class ExportModeToVisibilityConverter : IValueConverter
    {
        public ExportModeToVisibilityConverter()
        {
            TrueVisibility = Visibility.Visible;
            FalseVisibility = Visibility.Collapsed;
        }
        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both casts unbox, so a null value or one of another type, in either argument,
            // throws.
            MillCenterExportMode exportMode = (MillCenterExportMode)value;
            MillCenterExportMode targetMode = (MillCenterExportMode)parameter;
            // HasFlag requires every bit of targetMode. A value holding flags A and B with
            // parameter B gives TrueVisibility, and a zero parameter always matches.
            return exportMode.HasFlag(targetMode) ? this.TrueVisibility : this.FalseVisibility;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
        #endregion


        #region properties
        public Visibility TrueVisibility { get; set; }
        public Visibility FalseVisibility { get; set; }
        #endregion
    }
}
