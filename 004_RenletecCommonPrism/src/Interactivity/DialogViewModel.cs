using System;
using global::Prism.Services.Dialogs;
using Renletec.Common.Utility;

namespace Renletec.Common.Prism.Interactivity
{
    /// <summary>
    /// Base of the dialogs' view models: the title comes from the dialog parameters, and
    /// EndDialog closes the dialog with a result code (see <see cref="DialogResult"/>).
    /// </summary>
    public abstract class DialogViewModel : ObservableObject, IDialogAware
    {
        private string m_title;

        public event Action<IDialogResult> RequestClose;

        public string Title
        {
            get { return m_title; }
            private set
            {
                m_title = value;
                NotifyPropertyChanged(nameof(Title));
            }
        }

        public virtual bool CanCloseDialog()
        {
            return true;
        }

        public virtual void OnDialogClosed()
        {
        }

        public virtual void OnDialogOpened(IDialogParameters parameters)
        {
            Title = parameters.GetTitle();
        }

        /// <summary>
        /// Closes the dialog; the code is what the dialog's caller gets back.
        /// </summary>
        protected void EndDialog(int result)
        {
            var dialogResult = new global::Prism.Services.Dialogs.DialogResult(ButtonResult.None);
            dialogResult.Parameters.SetDialogResult(result);
            RequestClose?.Invoke(dialogResult);
        }

        /// <summary>
        /// Closes the dialog with a button: OK gives <see cref="DialogResult.OK"/>, Yes and No
        /// their codes, any other <see cref="DialogResult.Cancel"/>.
        /// </summary>
        protected void EndDialog(ButtonResult result)
        {
            var dialogResult = new global::Prism.Services.Dialogs.DialogResult(result);
            dialogResult.Parameters.SetDialogResult(
                result == ButtonResult.OK ? DialogResult.OK
                : result == ButtonResult.Yes ? DialogResult.Yes
                : result == ButtonResult.No ? DialogResult.No
                : DialogResult.Cancel);
            RequestClose?.Invoke(dialogResult);
        }
    }
}
