/*
 * Code-behind for the overwrite confirmation dialog, initialised from its XAML markup.
 */
namespace Renletec.Infrastructure.Interactivity.Views;

public partial class ConfirmOverwriteDialog
{
	public ConfirmOverwriteDialog()
	{
		InitializeComponent();
	}
}
