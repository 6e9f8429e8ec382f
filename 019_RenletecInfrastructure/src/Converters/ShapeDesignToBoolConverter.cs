/*
 * Binds a ShapeDesign to a checkbox-style bool that is true only when the value equals AcceptSide.
 * Converting back maps true to AcceptSide and false or null to NotSet.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Renletec.DAL;
using Rig.Interop.Core;

namespace Renletec.Infrastructure.Converters
{
    /// <summary>
    /// Provides conversion between <see cref="ShapeDesign"/> and <see cref="Boolean"/>.
    /// </summary>
    public class ShapeDesignToBoolConverter : IValueConverter
    {
        public ShapeDesignToBoolConverter()
        {
            // AcceptSide starts as NotSet, so it has to be set in XAML for the converter to tell
            // sides apart.
            AcceptSide = ShapeDesign.NotSet;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ShapeDesign? comp = (value as ShapeDesign?);
            // Null and values that are not a ShapeDesign give false.
            if (comp == null || !comp.HasValue) return false;
            return (comp.Value == AcceptSide);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool? result = (value as bool?);
            if (result == null || !result.HasValue) return ShapeDesign.NotSet;
            // Unchecking gives NotSet rather than another side, so a set of such converters each
            // bound to one side works like radio buttons.
            return (result.Value ? AcceptSide : ShapeDesign.NotSet);
        }

        public ShapeDesign AcceptSide { get; set; }
    }
}
