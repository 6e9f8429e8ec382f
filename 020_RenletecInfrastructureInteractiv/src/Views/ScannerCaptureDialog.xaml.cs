using System.Windows.Controls;

namespace Renletec.Infrastructure.Interactivity.Views
{
  /// <summary>
  /// Dialog content of <see cref="ViewModels.ScannerCaptureViewModel"/>.
  /// </summary>
  public partial class ScannerCaptureDialog : UserControl
  {
    public ScannerCaptureDialog()
    {
      InitializeComponent();
    }
  }
}
