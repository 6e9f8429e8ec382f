/*
 * Code-behind for the measurement operations view; it only initializes its XAML content, and its
 * "00" sort hint puts it ahead of later-hinted views in its Prism region.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using Prism.Commands;
using Prism.Regions;

using Renletec.Common;
using Renletec.Common.Data;
using Renletec.Common.Prism.Commands;

using Renletec.Module.Digitizer.ViewModels;

namespace Renletec.Module.Digitizer.Views
{
    /// <summary>
    /// Interaction logic for MeasurementsOperationsView.xaml
    /// </summary>
    [ViewSortHint("00")]
	public partial class MeasurementsOperationsView : UserControl
	{
		public MeasurementsOperationsView()
		{
			this.InitializeComponent();
		}
    }
}
