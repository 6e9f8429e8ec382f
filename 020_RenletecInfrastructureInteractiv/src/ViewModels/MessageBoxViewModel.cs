/*
 * Backs a Prism dialog that shows a message, an icon, a button set and, optionally, an exception.
 * Each of the four commands ends the dialog through EndDialog. EndDialog wraps the chosen
 * MessageBoxResult in a Prism DialogResult and raises RequestClose, so the host must subscribe to
 * RequestClose before any button runs. The title comes from the dialog parameters when Prism calls
 * OnDialogOpened, so it stays unset until the dialog opens.
 */
using System;
using System.Windows;

using Prism.Commands;
using Prism.Services.Dialogs;

using Renletec.Common.Prism.Interactivity;
using DialogResult = Prism.Services.Dialogs.DialogResult;

namespace Renletec.Infrastructure.Interactivity.ViewModels
{
    internal class MessageBoxViewModel : IDialogAware
    {
        private readonly DelegateCommand m_cmdOK = null;
        private readonly DelegateCommand m_cmdCancel = null;
        private readonly DelegateCommand m_cmdYes = null;
        private readonly DelegateCommand m_cmdNo = null;

        public MessageBoxViewModel(
          string message, 
          MessageBoxButton buttons, 
          MessageBoxImage image, 
          MessageBoxResult defaultResult, 
          Exception errorInfo
          )
        {
            Message = message;
            Buttons = buttons;
            Image = image;
            DefaultResult = defaultResult;

            // ShowErrorInfo is true exactly when an exception was passed, so a view can hide the
            // error section for a plain message.
            ShowErrorInfo = (null != errorInfo);
            Error = errorInfo;

            // None of the commands has a can-execute handler, so each is always enabled, and none
            // of them checks Buttons.
            m_cmdOK = new DelegateCommand(OnOKExecute);
            m_cmdCancel = new DelegateCommand(OnCancelExecute);
            m_cmdYes = new DelegateCommand(OnYesExecute);
            m_cmdNo = new DelegateCommand(OnNoExecute);
        }

        public MessageBoxButton Buttons { get; private set; }
        public MessageBoxResult DefaultResult { get; private set; }
        public MessageBoxImage Image { get; private set; }
        public string Message { get; private set; }
        public bool ShowErrorInfo { get; private set; }
        public Exception Error { get; private set; }

        public System.Windows.Input.ICommand OKCommand => m_cmdOK;
        public System.Windows.Input.ICommand CancelCommand => m_cmdCancel;
        public System.Windows.Input.ICommand YesCommand => m_cmdYes;
        public System.Windows.Input.ICommand NoCommand => m_cmdNo;


        private void OnOKExecute()
        {
            EndDialog(MessageBoxResult.OK);
        }

        private void OnCancelExecute()
        {
            EndDialog(MessageBoxResult.Cancel);
        }

        private void OnYesExecute()
        {
            EndDialog(MessageBoxResult.Yes);
        }

        private void OnNoExecute()
        {
            EndDialog(MessageBoxResult.No);
        }

        #region IDialogAware members
        public event Action<IDialogResult> RequestClose;
        public string Title { get; private set; }

        public bool CanCloseDialog() {
            return true;
        }

        public void OnDialogClosed() {
        }

        public void OnDialogOpened(IDialogParameters parameters) {
            Title = parameters.GetTitle();
        }
        #endregion

        private void EndDialog(MessageBoxResult result)
        {
            // The result is carried twice: once as the coarser Prism ButtonResult, and once,
            // through SetDialogResult, as the original MessageBoxResult in the parameters. For
            // example, Yes becomes ButtonResult.Yes plus MessageBoxResult.Yes in Parameters.
            var returnVal = new DialogResult(ToButtonResult(result));
            returnVal.Parameters.SetDialogResult(result);
            RequestClose(returnVal);
        }

        private static ButtonResult ToButtonResult(MessageBoxResult result)
        {
            // Maps the five MessageBoxResult values one to one onto ButtonResult; any other value
            // throws InvalidCastException.
            switch (result)
            {
                case MessageBoxResult.None:
                    return ButtonResult.None;
                case MessageBoxResult.OK:
                    return ButtonResult.OK;
                case MessageBoxResult.Cancel:
                    return ButtonResult.Cancel;
                case MessageBoxResult.Yes:
                    return ButtonResult.Yes;
                case MessageBoxResult.No:
                    return ButtonResult.No;
                default:
                    throw new InvalidCastException();
            }
        }
    }
}
