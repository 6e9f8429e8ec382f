using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Renletec.Controls.Charting
{
    /// <summary>
    /// Converts a curve point to its place on the chart through <see cref="Transform"/>, and a
    /// place on the chart back to a curve point. With "X" or "Y" as the parameter, Convert gives
    /// that coordinate alone (for Canvas.Left and Canvas.Top). It is a Freezable, so bindings on
    /// its transform inside a resource dictionary reach the DataContext of the element owning it.
    /// </summary>
    public class ChartTransformConverter : Freezable, IValueConverter
    {
        public static readonly DependencyProperty TransformProperty =
            DependencyProperty.Register("Transform", typeof(Transform), typeof(ChartTransformConverter),
                                        new PropertyMetadata(Transform.Identity));

        public Transform Transform
        {
            get { return (Transform)GetValue(TransformProperty); }
            set { SetValue(TransformProperty, value); }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is Point point))
                return DependencyProperty.UnsetValue;

            point = Transform.Transform(point);
            switch (parameter as string)
            {
                case "X": return point.X;
                case "Y": return point.Y;
                default: return point;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A transform that squashes the chart flat has no inverse, and then no point comes back.
            var inverse = Transform.Inverse;
            if (!(value is Point point) || inverse == null)
                return DependencyProperty.UnsetValue;
            return inverse.Transform(point);
        }

        protected override Freezable CreateInstanceCore()
        {
            return new ChartTransformConverter();
        }
    }
}
