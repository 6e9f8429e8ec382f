/*
 * A chart data point whose label, fill brush and numeric value are WPF dependency properties, so
 * markup can set or bind them. Changing Value raises a plain ValueChanged event, letting listeners
 * react without hooking the property system.
 */
using System;
using System.Windows;
using System.Windows.Media;


namespace Renletec.Controls.Charting
{
    public class MarkupDataPoint : DependencyObject
    {
        public static readonly DependencyProperty DisplayNameProperty = 
            DependencyProperty.Register
            (
                "DisplayName", 
                typeof(string), 
                typeof(MarkupDataPoint),
                new FrameworkPropertyMetadata(null)
            );

        public static readonly DependencyProperty BackgroundProperty = 
            DependencyProperty.Register
            (
                "Background", 
                typeof(Brush), 
                typeof(MarkupDataPoint),
                new UIPropertyMetadata(null)
            );

        /// <summary>
        /// Value defaults to 0.0, and WPF calls the callback only when the effective value differs,
        /// so assigning the same number again raises nothing.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = 
            DependencyProperty.Register
            (
                "Value",
                typeof(double),
                typeof(MarkupDataPoint),
                new UIPropertyMetadata(0.0, OnValudChanged)
            );
        

        public string DisplayName
        {
            get => (string)GetValue(DisplayNameProperty);
            set => SetValue(DisplayNameProperty, value);
        }

        public Brush Background
        {
            get => (Brush)GetValue(BackgroundProperty);
            set => SetValue(BackgroundProperty, value);
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// MarkupID is a plain CLR property, so it cannot be bound and raises no change
        /// notification.
        /// </summary>
        public int MarkupID { get; set; }

        public event EventHandler ValueChanged;

        private static void OnValudChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var mp = (MarkupDataPoint)o;
            // Reading the delegate into a local before the null check means a handler removed
            // between check and call cannot cause a null invocation.
            var ev = mp.ValueChanged;
            if (ev != null)
                ev(mp, EventArgs.Empty);
        }
    }
}
