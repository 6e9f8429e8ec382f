/*
 * WPF user control defined by its XAML; Prism's sort hint orders it among views sharing a region.
 */
using System.Windows.Controls;
using Prism.Regions;

namespace Renletec.Module.CompactView.Views.CommandBar {
  [ViewSortHint("10")]
  public partial class ClientCompactOperationsView : UserControl {

    public ClientCompactOperationsView() {
      // Loads the XAML markup; without it the control stays empty.
      InitializeComponent();
    }
  }
}
