/*
 * WPF user control that Prism orders within its region by comparing its sort hint "65" with those
 * of the other views.
 */
using System.Windows.Controls;
using Renletec.Module.Print.ViewModels;
using Prism.Regions;

namespace Renletec.Module.Print.Views;

[ViewSortHint("65")]
public partial class PrintOperationsView : UserControl {
	public PrintOperationsView() {
		InitializeComponent();
	}
}
