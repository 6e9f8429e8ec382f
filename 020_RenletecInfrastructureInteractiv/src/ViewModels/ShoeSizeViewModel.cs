/*
 * Asks for a shoe size in a dialog, starting at 42 unless another default is given, and ends the
 * dialog with OK or Cancel. ShoeSize notifies on every change, so bound views stay current.
 */
using Prism.Commands;

using Renletec.Common.Prism.Interactivity;

namespace Renletec.Infrastructure.Interactivity.ViewModels
{
    public class ShoeSizeViewModel : DialogViewModel
    {
        private double m_shoeSize;

        #region Constructors
        public ShoeSizeViewModel() : this(42d) { }

        public ShoeSizeViewModel(double defaultShoeSize) {
            OKCommand = new DelegateCommand(OnOKExecute);
            CancelCommand = new DelegateCommand(OnCancelExecute);
            // The value is set through the property, so even the initial value raises a change
            // notification.
            ShoeSize = defaultShoeSize;
        }
        #endregion

        public double ShoeSize {
            get => m_shoeSize;
            set {
                m_shoeSize = value;
                NotifyPropertyChanged(nameof(ShoeSize));
            }
        }

        public System.Windows.Input.ICommand OKCommand { get; private set; }
        public System.Windows.Input.ICommand CancelCommand { get; private set; }

        private void OnOKExecute()
        {
            EndDialog(DialogResult.OK);
        }

        private void OnCancelExecute()
        {
            EndDialog(DialogResult.Cancel);
        }
    }
}
