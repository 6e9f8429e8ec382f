using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Media3D;
using Rig.Interop;

namespace Renletec.Infrastructure.Converters
{
    /// <summary>
    /// Converts a <see cref="ShapeSnapping"/> instance into a <see cref="Boolean"/> according to a given configuration.
    /// </summary>
    public class ShapeSnappingToBoolConverter : IValueConverter
    {
        /// <summary>
        /// Gets or sets required snapping.
        /// </summary>
        public ShapeSnapping Required { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ShapeSnapping? sn = (value as ShapeSnapping?);
            // True only when every flag in Required is set, e.g. Required A|B with value A|B|C is
            // true, with A alone false.
            return (sn == null ? false : Required == (sn.Value & Required));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
