/*
 * Code-behind for the digitizer settings view; it loads its XAML content, and sort hint "29"
 * orders it in its region.
 */
using Renletec.Module.Digitizer.ViewModels;
using Prism.Regions;
using System.Windows;
using System.Windows.Controls;

namespace Renletec.Module.Digitizer.Views
{
    /// <summary>
    /// Interaction logic for DigitizerSettingsView.xaml
    /// </summary>
    [ViewSortHint("29")]
	public partial class DigitizerSettingsView : UserControl
	{
		public DigitizerSettingsView()
		{
			this.InitializeComponent();
		}
	}
}
