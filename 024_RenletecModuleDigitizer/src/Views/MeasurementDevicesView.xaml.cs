/*
 * Code-behind for the measurement devices view, which only loads its XAML-defined content. The
 * "00" sort hint places it ahead of views with later hints when Prism orders views sharing a
 * region.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;
using System.Windows.Threading;
using Prism.Commands;
using Prism.Regions;
using Renletec.Common;
using Renletec.Common.Data;
using Renletec.Common.Prism.Commands;
using Renletec.Module.Digitizer.ViewModels;
using Rig.Interop;
using Rig.Interop.Com;

namespace Renletec.Module.Digitizer.Views
{
    /// <summary>
    /// Interaction logic for MeasurementDevicesView.xaml
    /// </summary>
    [ViewSortHint("00")]
	public partial class MeasurementDevicesView : UserControl
	{
		public MeasurementDevicesView()
		{
			InitializeComponent();
		}
    }
}
