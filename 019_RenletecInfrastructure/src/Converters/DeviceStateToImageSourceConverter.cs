/*
 * Maps a device state to one of four icons that are set in XAML. Disconnected, Error and Busy each
 * have their own icon, and every other state gets the ready icon. The converter is one-way.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Rig.Interop.Com;

namespace Renletec.Infrastructure.Converters
{
    public class DeviceStateToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is unboxed straight to DeviceState, so a null value or a boxed value of
            // another type throws instead of falling to the default icon.
            switch ((DeviceState)value)
            {
                case DeviceState.Disconnected:
                    return DisconnectedIcon;
                case DeviceState.Error:
                    return ErrorIcon;
                case DeviceState.Busy:
                    return BusyIcon;
                // This covers the ready state and any state not listed above.
                default:
                    return ReadyIcon;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Windows.DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// An icon that is never assigned stays null, so its state shows no image.
        /// </summary>
        public ImageSource DisconnectedIcon { get; set; }
        public ImageSource ErrorIcon { get; set; }
        public ImageSource BusyIcon { get; set; }
        public ImageSource ReadyIcon { get; set; }
    }
}
