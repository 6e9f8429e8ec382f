/*
 * Extension methods on the root view model and the application that show modal UI and toggle a
 * busy cursor. Each dialog is owned by the application's main window when a model is given. The
 * message box overloads all funnel into the five-argument version, and the cursor helpers on
 * RootViewModel forward to the BAApplication versions. BeginWaitingCursor and EndWaitingCursor are
 * meant to be called as a pair around long work on the UI thread.
 */
using Renletec.BA.Common.ViewModels;
using Renletec.BA.Common.Views;
using Renletec.Common.Utility.Windows;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Forms = System.Windows.Forms;

namespace Renletec.BA.Common.Interactivity
{
    public static class InteractivityExtensions
    {
        #region MessageBox
        /// <summary>
        /// The only overload whose default result is OK. The other short overloads pass None, and
        /// they use the Information icon unless one is given.
        /// </summary>
        public static MessageBoxResult ShowMessageBox(this RootViewModel model, string message)
        {
            return ShowMessageBox(model, message, null, MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
        }

        public static MessageBoxResult ShowMessageBox(this RootViewModel model, string message, MessageBoxButton buttons)
        {
            return ShowMessageBox(model, message, null, buttons, MessageBoxImage.Information, MessageBoxResult.None);
        }

        public static MessageBoxResult ShowMessageBox(this RootViewModel model, string message, MessageBoxButton buttons, MessageBoxImage image)
        {
            return ShowMessageBox(model, message, null, buttons, image, MessageBoxResult.None);
        }

        public static MessageBoxResult ShowMessageBox(this RootViewModel model, string message, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult defaultResult)
        {
            return ShowMessageBox(model, message, null, buttons, image, defaultResult);
        }

        public static MessageBoxResult ShowMessageBox(this RootViewModel model, string message, string title, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult defaultResult)
        {
            // With no model there is no owner window or bundle name, so nothing is shown and the
            // caller simply gets defaultResult back.
            if (model is null)
            {
                return defaultResult;
            }

            if (string.IsNullOrEmpty(title))
            {
                // Both null and "" titles fall back to the bundle name.
                title = model.Application.BundleName;
            }

            var viewModel = new MessageBoxViewModel(title, message, buttons, image, defaultResult);
            // Setting Owner keeps the modal box above the installer window and ties it to that
            // window's lifetime.
            MessageBoxView messageBoxView = new MessageBoxView(viewModel)
            {
                Owner = model.Application.Window
            };
            messageBoxView.ShowDialog();
            // The result is read from the view after ShowDialog returns, not from ShowDialog's own
            // bool.
            return messageBoxView.Result;
        }
        #endregion

        #region Browse Path
        public static string BrowseFolder(this RootViewModel model, string defaultFolder, bool allowNewFolder, string description)
        {
            var folderBrowserDialog = new Forms.FolderBrowserDialog();
            folderBrowserDialog.Description = description;
            folderBrowserDialog.SelectedPath = defaultFolder;
            folderBrowserDialog.ShowNewFolderButton = allowNewFolder;
            // A null model gives a null owner, and the folder dialog then opens unowned.
            Forms.IWin32Window owner = model is not null ? model.Application.Window.GetWin32WindowForms() : null;
            // Cancel or any result other than OK returns null, so callers must treat null as "no
            // change". On OK, the chosen path is returned.
            return folderBrowserDialog.ShowDialog(owner) != Forms.DialogResult.OK ? null : folderBrowserDialog.SelectedPath;
        }
        #endregion

        #region WaitingCursor
        /// <summary>
        /// This is the longest time the dispatcher call below waits for the queued no-op to start.
        /// </summary>
        static readonly TimeSpan kUIUpdateFrame = TimeSpan.FromMilliseconds(100);
        static readonly Action kEmptyAction = delegate { };

        public static void BeginWaitingCursor(this BAApplication root)
        {
            if (root is null || root.Window is null)
            {
                return;
            }

            root.Window.Cursor = Cursors.Wait;
            // Queuing an empty action at ContextIdle priority and waiting on it lets pending
            // render and input work run first, so the wait cursor appears before the caller starts
            // blocking work. If the action does not start within 100 ms, the call gives up.
            root.Dispatcher.Invoke(DispatcherPriority.ContextIdle, kUIUpdateFrame, kEmptyAction);
        }

        public static void BeginWaitingCursor(this RootViewModel model)
        {
            if (model is not null)
            {
                // This assumes Application is set on every non-null model.
                model.Application.BeginWaitingCursor();
            }
        }

        public static void EndWaitingCursor(this BAApplication root)
        {
            if (root is null || root.Window is null)
            {
                return;
            }

            // Clearing Cursor makes the window show its default cursor again.
            root.Window.Cursor = null;
            root.Dispatcher.Invoke(DispatcherPriority.ContextIdle, kUIUpdateFrame, kEmptyAction);
        }

        public static void EndWaitingCursor(this RootViewModel model)
        {
            if (model is not null)
            {
                model.Application.EndWaitingCursor();
            }
        }
        #endregion
    }
}
