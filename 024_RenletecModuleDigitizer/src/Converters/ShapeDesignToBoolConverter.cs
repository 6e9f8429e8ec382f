/*
 * Turns a ShapeDesign into true only when it equals AcceptedSide, so two-way boolean bindings (one
 * converter per side) can pick that side.
 */
using Rig.Interop.Core;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Renletec.Module.Digitizer.Converters
{
    internal class ShapeDesignToBoolConverter : IValueConverter
    {
        public ShapeDesign AcceptedSide { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (ShapeDesign)value == AcceptedSide;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A false, null or non-bool value maps back to ShapeDesign.Unknown.
            return (value as bool?) == true
                ? AcceptedSide
                : ShapeDesign.Unknown;
        }
    }
}
