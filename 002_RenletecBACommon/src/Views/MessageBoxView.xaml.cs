/*
 * Modal message box window built around a MessageBoxViewModel, which it binds as DataContext and
 * hands a reference to itself as IDialog. When loaded, it focuses the button that matches the view
 * model's default result and plays the system sound for its image. EndDialog records the chosen
 * MessageBoxResult and sets DialogResult, which in WPF closes a window shown with ShowDialog;
 * CloseDialog ends with None.
 */
using Renletec.BA.Common.Interactivity;
using Renletec.BA.Common.ViewModels;

using Renletec.Common.Utility.Windows;
using Renletec.Style.Controls;

using System.Linq;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Renletec.BA.Common.Views
{
    public partial class MessageBoxView : ChromelessWindow, IDialog
    {
        public MessageBoxView(MessageBoxViewModel viewModel)
        {
            viewModel.Dialog = this;
            // Result only changes in EndDialog, so closing the window without choosing keeps the
            // default result.
            Result = viewModel.DefaultResult;
            // The DataContext is set before InitializeComponent, so the XAML bindings resolve
            // against the view model as the markup loads.
            DataContext = viewModel;
            InitializeComponent();
        }

        public MessageBoxResult Result { get; private set; }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as MessageBoxViewModel;
            // If the DataContext is not a MessageBoxViewModel, neither focus nor sound is applied.
            if (viewModel == null)
            {
                return;
            }

            // Get the focused button.
            var focusedButtonName = MessageBoxResultToButtonName(viewModel.DefaultResult);
            // Results other than OK, Cancel, Yes or No map to an empty name, so no button gets
            // focus.
            if (!string.IsNullOrEmpty(focusedButtonName))
            {
                // Button names are compared case-insensitively, and the first match is used.
                var focusedButton = this.FindChldren<Button>()
                    .Where(b => string.Compare(b.Name, focusedButtonName, System.StringComparison.OrdinalIgnoreCase) == 0)
                    .FirstOrDefault();
                if (focusedButton != null)
                {
                    FocusManager.SetFocusedElement(this, focusedButton);
                }
            }

            // Play the sound corresponding to the image.
            SystemSound sound = null;
            // Error and Stop share Hand's value, Warning shares Exclamation's, and Information
            // shares Asterisk's, so they play those sounds; None plays nothing.
            switch (viewModel.Image)
            {
                case MessageBoxImage.Hand:
                    sound = SystemSounds.Hand;
                    break;
                case MessageBoxImage.Exclamation:
                    sound = SystemSounds.Exclamation;
                    break;
                case MessageBoxImage.Asterisk:
                    sound = SystemSounds.Asterisk;
                    break;
                case MessageBoxImage.Question:
                    sound = SystemSounds.Question;
                    break;
            }
            if (sound != null)
            {
                sound.Play();
            }
        }

        public void CloseDialog()
        {
            EndDialog(MessageBoxResult.None);
        }


        public void EndDialog(MessageBoxResult result)
        {
            this.Result = result;
            // Any real result gives true and None gives false; for example, EndDialog(No) stores
            // No and sets DialogResult true.
            this.DialogResult = result != MessageBoxResult.None;
        }

        private static string MessageBoxResultToButtonName(MessageBoxResult result)
        {
            switch(result)
            {
                case MessageBoxResult.OK:
                    return "OKButton";
                case MessageBoxResult.Cancel:
                    return "CancelButton";
                case MessageBoxResult.Yes:
                    return "YesButton";
                case MessageBoxResult.No:
                    return "NoButton";
                default:
                    return System.String.Empty;
            }
        }
    }
}
