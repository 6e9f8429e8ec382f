/*
 * Edits a file name in a dialog and validates it through IDataErrorInfo. On save, it normalises
 * the name to a .png name before ending the dialog with a Save code; cancelling ends it with a
 * Cancel code. The Save command stays enabled only while the aggregate Error is empty, and the
 * ItemName setter re-queries it on every change.
 */
using System.ComponentModel;
using System.IO;

using Prism.Commands;

using Renletec.Common.Utility;
using Renletec.Common.Prism.Interactivity;
using Renletec.Infrastructure.Interactivity.Resources;

namespace Renletec.Infrastructure.Interactivity.ViewModels
{
    public class NameEditViewModel : DialogViewModel, IDataErrorInfo
    {
        private readonly DelegateCommand m_cmdSave = null;
        private string m_itemName;

        public NameEditViewModel() : this(string.Empty) {
        }

        public NameEditViewModel(string initialItemName) {
            m_itemName = initialItemName;

            m_cmdSave = new DelegateCommand(OnSaveExecute, OnSaveCanExecute);
            CancelCommand = new DelegateCommand(OnCancelExecute);
        }

        string IDataErrorInfo.this[string columnName] {
            get {
                // Only the ItemName column is validated. An empty or null name fails first, then
                // any name over 128 characters, so a name of exactly 128 characters is accepted.
                if ("ItemName" == columnName) {
                    if (string.IsNullOrEmpty(ItemName))
                        return Messages.ID_E_FILENAME_EMPTY;
                    if (ItemName.Length > 128)
                        return Messages.ID_E_FILENAME_LENGTH;
                }
                return string.Empty;
            }
        }

        public string ItemName {
            get => m_itemName;
            set {
                m_itemName = value;
                m_cmdSave.RaiseCanExecuteChanged();
            }
        }

        public System.Windows.Input.ICommand SaveCommand {
            get => m_cmdSave;
        }
        public System.Windows.Input.ICommand CancelCommand { get; private set; }

        string IDataErrorInfo.Error => ((IDataErrorInfo)this)["ItemName"];

        private void OnCancelExecute()
        {
            EndDialog((int)Resources.DialogResult.Cancel);
        }

        private bool OnSaveCanExecute()
        {
            return string.IsNullOrEmpty(((IDataErrorInfo)this).Error);
        }

        private void OnSaveExecute()
        {
            // The name goes through ValidateFileName and then has its extension replaced, so
            // "scan.jpg" becomes "scan.png" and "scan" becomes "scan.png".
            m_itemName = Path.ChangeExtension(
                PathExtensions.ValidateFileName(m_itemName), ".png");
            EndDialog((int)Resources.DialogResult.Save);
        }
    }
}
