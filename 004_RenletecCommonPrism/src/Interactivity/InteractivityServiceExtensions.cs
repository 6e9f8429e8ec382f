using System;
using System.Windows;
using Renletec.Common.Prism.Services;

namespace Renletec.Common.Prism.Interactivity
{
    /// <summary>
    /// Short forms of the interactivity service's calls, safe on a missing service: without one
    /// nothing is shown and the default answer comes back.
    /// </summary>
    public static class InteractivityServiceExtensions
    {
        public static MessageBoxResult SafeShowMessage(this IInteractivityService service, string message, MessageBoxButton buttons, MessageBoxImage image,
            MessageBoxResult defaultResult = MessageBoxResult.None, Exception errorInfo = null)
        {
            return service != null ? service.ShowMessage(message, buttons, image, defaultResult, errorInfo) : defaultResult;
        }

        public static MessageBoxResult SafeShowMessage(this IInteractivityService service, string message, MessageBoxButton buttons, MessageBoxImage image, Exception errorInfo)
        {
            return SafeShowMessage(service, message, buttons, image, MessageBoxResult.None, errorInfo);
        }

        public static void SafeShowPopup(this IInteractivityService service, string message)
        {
            service?.ShowPopup(message);
        }

        public static void SafeBeginWaitingCursor(this IInteractivityService service)
        {
            service?.ShowWaitingCursor(true);
        }

        public static void SafeEndWaitingCursor(this IInteractivityService service)
        {
            service?.ShowWaitingCursor(false);
        }

        /// <summary>
        /// The chosen file, or null when cancelled.
        /// </summary>
        public static string SafeOpenFileDialog(this IInteractivityService service, string defaultFolder, params Tuple<string, string>[] filters)
        {
            return service?.OpenFileDialog(filters, defaultFolder, 0, null)?.Item1;
        }

        public static string SafeOpenFileDialog(this IInteractivityService service, params Tuple<string, string>[] filters)
        {
            return SafeOpenFileDialog(service, null, filters);
        }

        /// <summary>
        /// The file to save to, or null when cancelled.
        /// </summary>
        public static string SafeSaveFileDialog(this IInteractivityService service, string defaultFileName, string defaultFolder, params Tuple<string, string>[] filters)
        {
            return service?.SaveFileDialog(filters, defaultFileName, 0, defaultFolder, null)?.Item1;
        }

        /// <summary>
        /// The chosen folder, or null when cancelled.
        /// </summary>
        public static string SafeBrowseFolderDialog(this IInteractivityService service, string defaultFolder, bool allowNewFolder = true, string caption = null, string description = null)
        {
            return service?.BrowseFolderDialog(allowNewFolder, defaultFolder, caption, description);
        }

        /// <summary>
        /// Shows the view for the view model in a dialog with no close button that cannot be
        /// resized; returns the code the dialog ended with, <see cref="DialogResult.Cancel"/> when
        /// it set none.
        /// </summary>
        public static int ShowDialog(this IInteractivityService service, string caption, object viewModel, Type viewType)
        {
            return service.ShowDialog(caption, viewModel, viewType, DialogResult.Cancel, default(ShowDialogFlags));
        }
    }
}
