/*
 * Picks one of three settable WPF styles for a SourceTag value, so a binding can restyle an
 * element by its source. Each tag maps to its own style property, which is set on the converter
 * instance, typically in XAML. Conversion works one way only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using Renletec.Module.Digitizer.ViewModels;

namespace Renletec.Module.Digitizer.Converters
{
    // The WPF style, not the Renletec.Style namespace that comes with 020.
    using Style = System.Windows.Style;

    internal class SourceTagToStyleConverter : IValueConverter
    {
        public Style SpikeStyle { get; set; }
        public Style KobraStyle { get; set; }
        public Style ElinvisionStyle { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The nullable cast yields null for a null value or anything not a boxed SourceTag.
            SourceTag? tag = value as SourceTag?;
            if (tag != null)
            {
                switch (tag.Value)
                {
                    case SourceTag.Spike:
                        return SpikeStyle;
                    case SourceTag.Kobra:
                        return KobraStyle;
                    case SourceTag.Elinvision:
                        return ElinvisionStyle;
                }
            }

            // SourceTag.Unknown and non-SourceTag input fall through here, so no style is applied.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // UnsetValue tells the binding that no value was produced, so the source is never
            // updated.
            return DependencyProperty.UnsetValue;
        }
    }
}
