/*
 * Code-behind for the digitizer caption view; it only loads the content defined in its XAML.
 */
using Renletec.Module.Digitizer.ViewModels;
using Prism.Regions;
using System.Windows;
using System.Windows.Controls;

namespace Renletec.Module.Digitizer.Views
{
    /// <summary>
    /// Interaction logic for DigitizerCaptionView.xaml
    /// </summary>
    public partial class DigitizerCaptionView : UserControl
	{
		public DigitizerCaptionView()
		{
			this.InitializeComponent();
		}
	}
}
