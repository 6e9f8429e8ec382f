/*
 * Maps a WPF MessageBoxImage value to one of four image sources that are assigned on the converter
 * instance, for use in a one-way binding. Icon aliases that name the same kind of icon share one
 * image, and anything else produces no value.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Renletec.BA.Common.Converters
{
    public class MessageBoxImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This is an unboxing cast, so null or a value of another type throws here.
            var messageBoxImage = (MessageBoxImage)value;
            // In WPF, Hand and Stop share Error's underlying value, so these three comparisons all
            // match the same value. Likewise Exclamation equals Warning and Asterisk equals
            // Information.
            if (MessageBoxImage.Error == messageBoxImage
                || MessageBoxImage.Hand == messageBoxImage
                || MessageBoxImage.Stop == messageBoxImage)
            {
                return ErrorImage;
            }
            else if (MessageBoxImage.Warning == messageBoxImage
                || MessageBoxImage.Exclamation == messageBoxImage)
            {
                return WarningImage;
            }
            else if (MessageBoxImage.Information == messageBoxImage
                || MessageBoxImage.Asterisk == messageBoxImage)
            {
                return InfoImage;
            }
            else if (MessageBoxImage.Question == messageBoxImage)
            {
                return QuestionImage;
            }
            else
            {
                // MessageBoxImage.None and any undefined value end here, leaving the bound Image
                // to its fallback.
                return DependencyProperty.UnsetValue;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// If one of these is never set, its icon case returns null and no image is drawn.
        /// </summary>
        public ImageSource ErrorImage { get; set; }

        public ImageSource WarningImage { get; set; }

        public ImageSource InfoImage { get; set; }

        public ImageSource QuestionImage { get; set; }
    }
}
