using Renletec.BA.Common.Interactivity;
using Prism.Commands;
using System.Windows;
using System.Windows.Input;

namespace Renletec.BA.Common.ViewModels
{
    /// <summary>
    /// Encapsulates the view model for the message box.
    /// </summary>
    public class MessageBoxViewModel
    {
        /// <summary>
        /// Each button has its own command, and all of them end the dialog with the matching
        /// MessageBoxResult, so the view binds one command for each button it shows.
        /// </summary>
        private readonly DelegateCommand m_cmdOK;
        private readonly DelegateCommand m_cmdCancel;
        private readonly DelegateCommand m_cmdYes;
        private readonly DelegateCommand m_cmdNo;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the MessageBoxViewModel class.
        /// </summary>
        /// <param name="title">The message box title.</param>
        /// <param name="message">The message to show the user.</param>
        /// <param name="buttons">The buttons to show the user.</param>
        /// <param name="image">The icon image to show the user.</param>
        /// <param name="defaultResult">The default result to use in case the message box is closed without the user explicitly choosing a button.</param>
        public MessageBoxViewModel(string title, string message, MessageBoxButton buttons,
            MessageBoxImage image, MessageBoxResult defaultResult)
        {
            Title = title;
            Message = message;
            Buttons = buttons;
            Image = image;
            DefaultResult = defaultResult;

            // None of the commands has a CanExecute check, so a bound button is always enabled,
            // whatever Buttons says should be shown.
            m_cmdOK = new DelegateCommand(OnOKExecute);
            m_cmdCancel = new DelegateCommand(OnCancelExecute);
            m_cmdYes = new DelegateCommand(OnYesExecute);
            m_cmdNo = new DelegateCommand(OnNoExecute);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets which buttons to display.
        /// </summary>
        public MessageBoxButton Buttons { get; private set; }

        /// <summary>
        /// Gets the default result of the message box.
        /// </summary>
        public MessageBoxResult DefaultResult { get; private set; }

        /// <summary>
        /// Gets which icon image to display.
        /// </summary>
        public MessageBoxImage Image { get; private set; }

        /// <summary>
        /// Gets the message to display.
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// Gets the title of the message box.
        /// </summary>
        public string Title { get; private set; }

        /// <summary>
        /// Gets the command to accept the message box.
        /// </summary>
        public ICommand OKCommand
        {
            get { return m_cmdOK; }
        }

        /// <summary>
        /// Gets the command to cancel the message box.
        /// </summary>
        public ICommand CancelCommand
        {
            get { return m_cmdCancel; }
        }

        /// <summary>
        /// Gets the command to affirm the message box.
        /// </summary>
        public ICommand YesCommand
        {
            get { return m_cmdYes; }
        }

        /// <summary>
        /// Gets the command to decline the message box.
        /// </summary>
        public ICommand NoCommand
        {
            get { return m_cmdNo; }
        }

        /// <summary>
        /// Gets or sets the dialog the message box is being shown in.
        /// </summary>
        public IDialog Dialog { get; set; }

        #endregion

        #region Private Methods

        /// <summary>
        /// Processes the command executed by the <see cref="OKCommand"/>.
        /// </summary>
        private void OnOKExecute()
        {
            EndDialog(MessageBoxResult.OK);
        }

        /// <summary>
        /// Processes the command executed by the <see cref="CancelCommand"/>.
        /// </summary>
        private void OnCancelExecute()
        {
            EndDialog(MessageBoxResult.Cancel);
        }

        /// <summary>
        /// Processes the command executed by the <see cref="YesCommand"/>.
        /// </summary>
        private void OnYesExecute()
        {
            EndDialog(MessageBoxResult.Yes);
        }

        /// <summary>
        /// Processes the command executed by the <see cref="NoCommand"/>.
        /// </summary>
        private void OnNoExecute()
        {
            EndDialog(MessageBoxResult.No);
        }

        /// <summary>
        /// Sets the dialog result for the dialog to match the given message box result.
        /// </summary>
        /// <param name="result">The result to use as the dialog result.</param>
        private void EndDialog(MessageBoxResult result)
        {
            // Dialog is set after the view model is created; if a command runs before that, it
            // does nothing, and the dialog is not closed.
            if (Dialog != null)
            {
                // The result is returned to whoever opened the dialog, which in the progress view
                // is the answer sent back to MSI.
                Dialog.EndDialog(result);
            }
        }

        #endregion
    }
}
