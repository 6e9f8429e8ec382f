/*
 * Turns a WixToolset ActionState into a localized label for one-way WPF bindings. None yields no
 * value so the binding falls back, Uninstall and Install get their own labels, and every other
 * state is shown with the update label.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using WixToolset.BootstrapperApplicationApi;

namespace Renletec.BA.Common.Converters
{
    public class ActionStateToStringComverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This is a direct unboxing cast, so a null or non-ActionState input throws instead of
            // falling through to a label.
            var actionState = (ActionState)value;
            if (actionState == ActionState.None)
            {
                // UnsetValue makes the binding use its FallbackValue or the property default
                // instead of showing text.
                return DependencyProperty.UnsetValue;
            }
            else if (actionState == ActionState.Uninstall)
            {
                return Resources.Strings.ID_ACTIONSTATE_UININSTALL;
            }
            else if (actionState == ActionState.Install)
            {
                return Resources.Strings.ID_ACTIONSTATE_INSTALL;
            }
            else
            {
                // Reached by any state other than None, Uninstall and Install.
                return Resources.Strings.ID_ACTIONSTATE_UPDATE;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only Convert is meant to be used, so nothing is ever written back to the source.
            return DependencyProperty.UnsetValue;
        }
    }
}
