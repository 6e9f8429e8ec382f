/*
 * Abstracts user interaction away from view models: message boxes, dialogs that host a view model
 * in a given view type, popups, file and folder pickers, and the wait cursor.
 */
namespace Renletec.Common.Prism.Services
{
    using System;
    using System.Windows;

    public interface IInteractivityService
    {

        MessageBoxResult ShowMessage(string message, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult defaultResult, Exception errorInfo);

        /// <summary>
        /// The int result is compared against the DialogResult constants, and the flags combine
        /// ShowDialogFlags bits.
        /// </summary>
        int ShowDialog(string caption, object viewModel, Type viewType, int defaultResult, ShowDialogFlags flags);
 
        void ShowPopup(string message);

        Tuple<string, int> OpenFileDialog(Tuple<string, string>[] filters, string defaultFolder, int defaultFilter, string caption);

        Tuple<string[], int> OpenMultiFileDialog(Tuple<string, string>[] filters, string defaultFolder, int defaultFilter, string caption);

        Tuple<string, int> SaveFileDialog(Tuple<string, string>[] filters, string defaultFileName, int defaultFilter, string defaultFolder, string caption);

        string BrowseFolderDialog(bool allowNewFolder, string defaultFolder, string caption, string description);

        void ShowWaitingCursor(bool show);
    }
}
