/*
 * Code-behind for the navigation confirmation dialog; the constructor loads its XAML layout.
 */
namespace Renletec.Infrastructure.Interactivity.Views;

public partial class ConfirmNavigationDialog
{
	public ConfirmNavigationDialog()
	{
		InitializeComponent();
	}
}
