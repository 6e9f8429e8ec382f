/*
 * Code-behind for a WPF view that Prism sorts within its region by comparing hint strings.
 */
using Prism.Regions;
using System.Windows.Controls;

namespace RalmeLor.Module.DataFlow.Views
{
    [ViewSortHint("10")]
    public partial class DataFlowOperationsView : UserControl
    {
        public DataFlowOperationsView()
        {
            InitializeComponent();
        }
    }
}
