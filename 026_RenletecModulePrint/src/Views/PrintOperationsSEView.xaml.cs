/*
 * WPF control whose sort hint "35" lets Prism order it against the sort hints of other views in
 * its region.
 */
using Renletec.Module.Print.ViewModels;
using Prism.Regions;
using System.Windows.Controls;

namespace Renletec.Module.Print.Views;

[ViewSortHint("35")]
public partial class PrintOperationsSEView : UserControl {
	public PrintOperationsSEView() {
		InitializeComponent();
	}
}
