/*
 * Code-behind for the about dialog, whose constructor builds its XAML-declared content.
 */
namespace Renletec.Infrastructure.Interactivity.Views;

public partial class AboutDialog
{
	public AboutDialog()
	{
		InitializeComponent();
	}
}
