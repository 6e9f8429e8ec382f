using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

using Renletec.Common.Utility;
using Renletec.Controls.Charting;

namespace Renletec.Controls
{
    /// <summary>
    /// The default curve consists of 4 points on y = x.
    /// </summary>
    public partial class CurveEditor : UserControl
    {
        private static int kPointCount = 4;

        /// <summary>
        /// default curve
        /// </summary>
        private static readonly List<Point> kDefaultCurve =
            new List<Point>
            {
                new Point(0, 0),
                new Point(0.25, 0.25),
                new Point(0.75, 0.75),
                new Point(1, 1)
            };

        /// <summary>
        /// Reports whether the curve is backed by data other than the default curve
        /// </summary>
        private static readonly DependencyPropertyKey HasDataPropertyKey =
            DependencyProperty.RegisterReadOnly(
                "HasData", 
                typeof(bool), 
                typeof(CurveEditor), 
                new UIPropertyMetadata(false));

        /// <summary>
        /// Reports whether the curve is backed by data other than the default curve
        /// </summary>
        public static readonly DependencyProperty HasDataProperty =
            HasDataPropertyKey.DependencyProperty;

        /// <summary>
        /// The data points of the curve
        /// 
        /// The curve expects there to be exactly 4 points.
        /// 
        /// A null value, or one with a different number of points, is replaced by the default curve.
        /// </summary>
        public static readonly DependencyProperty CurveProperty =
            DependencyProperty.Register(
                "Curve",
                typeof(IList<Point>),
                typeof(CurveEditor),
                new UIPropertyMetadata(kDefaultCurve, OnCurveBindingChanged, ValidateCurveBinding, true));

        /// <summary>
        /// The brush used to render the grid
        /// </summary>
        public static readonly DependencyProperty GridBrushProperty =
            DependencyProperty.Register(
                "GridBrush",
                typeof(Brush),
                typeof(CurveEditor),
                new UIPropertyMetadata(Brushes.Black));

        /// <summary>
        /// The brush used to render the curve
        /// </summary>
        public static readonly DependencyProperty CurveBrushProperty =
            DependencyProperty.Register(
                "CurveBrush",
                typeof(Brush),
                typeof(CurveEditor),
                new UIPropertyMetadata(Brushes.Red));

        /// <summary>
        /// Whether the start point of the curve is editable.
        /// </summary>
        public static readonly DependencyProperty StartPointEditableProperty =
            DependencyProperty.Register(
                "StartPointEditable",
                typeof(bool),
                typeof(CurveEditor),
                new PropertyMetadata(true));

        /// <summary>
        /// Whether the end point of the curve is editable.
        /// </summary>
        public static readonly DependencyProperty EndPointEditableProperty =
            DependencyProperty.Register(
                "EndPointEditable",
                typeof(bool),
                typeof(CurveEditor),
                new PropertyMetadata(true));

        private IValueConverter m_coordConverter;

        private readonly ListElementBindingAdaptor<Point> m_elementAdaptor =
            new ListElementBindingAdaptor<Point>(new Point(0,0));

        public CurveEditor()
        {
            this.InitializeComponent();

            // The context is set on the inner root and not on the control itself, so bindings
            // placed on the control by its user still resolve against the user's own DataContext.
            this.layoutRoot.DataContext = this;

            // The default value raises no change callback, so the adaptor is attached here.
            this.m_elementAdaptor.Attach(this.Curve);
        }

        /// <summary>
        /// Indicates whether the curve is backed by data other than the default curve.
        /// </summary>
        public bool HasData
        {
            get { return (bool)GetValue(HasDataProperty); }
            // Writes go through the private key because HasData is read-only to callers.
            private set { SetValue(HasDataPropertyKey, value); }
        }

        public IList<Point> Curve
        {
            get { return (IList<Point>)GetValue(CurveProperty); }
            set { SetValue(CurveProperty, value); }
        }

        public Brush GridBrush
        {
            get { return (Brush)GetValue(GridBrushProperty); }
            set { SetValue(GridBrushProperty, value); }
        }

        public Brush CurveBrush
        {
            get { return (Brush)GetValue(CurveBrushProperty); }
            set { SetValue(CurveBrushProperty, value); }
        }

        public bool StartPointEditable
        {
            get { return (bool)GetValue(StartPointEditableProperty); }
            set { SetValue(StartPointEditableProperty, value); }
        }

        public bool EndPointEditable
        {
            get { return (bool)GetValue(EndPointEditableProperty); }
            set { SetValue(EndPointEditableProperty, value); }
        }

        public ListElementBindingAdaptor<Point> CurveElements
        {
            get { return m_elementAdaptor; }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Looked up once here, after InitializeComponent has built chartArea. MouseMove
            // depends on it being set.
            m_coordConverter =
                (IValueConverter)this.chartArea.FindResource("xformConverter");
        }

        private static void OnCurveBindingChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            CurveEditor that = d as CurveEditor;
            if(that != null)
            {
                that.ChangeCurve(
                    e.OldValue as IList<Point>,
                    e.NewValue as IList<Point>);
            }
        }

        /// <summary>
        /// Coerce callback for Curve: a null value, a non-list value or a list without exactly
        /// kPointCount points is replaced by the shared kDefaultCurve instance, so Curve never
        /// reads as null and indexing by PointID stays within the four points.
        /// </summary>
        private static object ValidateCurveBinding(
            DependencyObject d,
            object baseValue)
        {
            IList<Point> p = baseValue as IList<Point>;
            if (p == null)
                return kDefaultCurve;

            if (p.Count != kPointCount)
            {
                return kDefaultCurve;
            }

            return p;
        }

        private void CurveCV_MouseDown(object sender, MouseButtonEventArgs e)
        {
            CurveCV cv = sender as CurveCV;
            if (cv == null)
                return;

            // Capture keeps MouseMove reaching this handle when the pointer leaves its bounds
            // during a fast drag.
            Mouse.Capture(cv);
        }

        private void CurveCV_MouseMove(object sender, MouseEventArgs e)
        {
            // Only the handle holding capture reacts, and only while the left button is down, so
            // passing over another handle during a drag does not move it.
            if(sender != Mouse.Captured
                || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            CurveCV cv = sender as CurveCV;
            if (cv == null)
                return;

            Point p = e.GetPosition(this.chartArea);

            // Turns the position in chartArea back into curve coordinates. A result that is not a
            // Point leaves the curve unchanged.
            object value =
                m_coordConverter.ConvertBack(p, typeof(Point), null, null);

            if(value is Point)
            {
                Point val = (Point)value;

                // The shared default list is copied before its first edit so other editors keep it.
                if (this.Curve == kDefaultCurve)
                    this.SetCurrentValue(CurveProperty, new List<Point>(kDefaultCurve));

                // A node moves only vertically and keeps its current X. For example, node (0.25,
                // 0.25) dragged to a converted position of (0.4, 0.6) becomes (0.25, 0.6) before
                // clamping.
                if (cv.Kind == CurveCVKind.Node)
                {
                    double yOffset = val.Y - this.Curve[cv.PointID].Y;

                    Point newVal = this.Curve[cv.PointID] + new Vector(0, yOffset);
                    newVal.Y = MathExtensions.Clamp(newVal.Y);

                    this.Curve[cv.PointID] = newVal;
                }
                else
                {
                    // Only cvs other than the node may move along the x-coordinate
                    val.X = MathExtensions.Clamp(val.X, cv.MinimumX, cv.MaximumX);

                    // The y-coordinate is clamped to the cv's own range
                    val.Y = MathExtensions.Clamp(val.Y, cv.MinimumY, cv.MaximumY);

                    this.Curve[cv.PointID] = val;
                }
            }
        }

        private void CurveCV_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if(Mouse.Captured == sender)
                Mouse.Capture(null);
        }

        private void ChangeCurve(IList<Point> oldValue, IList<Point> newValue)
        {
            if (newValue != null)
            {
                // Reference comparison: only the shared default instance counts as no data, so a
                // caller's list holding the same four points still sets HasData to true.
                this.HasData = (newValue != kDefaultCurve);
            }
            else
            {
                // Coercion never yields null, so this branch only keeps HasData false if a null
                // arrives here anyway.
                this.HasData = false;
            }

            // The adaptor is reattached on every change, so CurveElements follows whichever list
            // is current, including the default one.
            this.m_elementAdaptor.Attach(newValue);
        }
    }
}
