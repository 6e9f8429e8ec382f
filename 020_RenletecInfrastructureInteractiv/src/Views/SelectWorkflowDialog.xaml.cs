using System.Windows.Controls;

namespace Renletec.Infrastructure.Interactivity.Views
{
  /// <summary>
  /// Dialog content of <see cref="ViewModels.SelectWorkflowViewModel"/>.
  /// </summary>
  public partial class SelectWorkflowDialog : UserControl
  {
    public SelectWorkflowDialog()
    {
      InitializeComponent();
    }
  }
}
