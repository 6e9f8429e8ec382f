/*
 * Code-behind for a WPF view whose hint "20" places it after views hinted "10".
 */
using Prism.Regions;
using System.Windows.Controls;

namespace RalmeLor.Module.DataFlow.Views
{
    [ViewSortHint("20")]
    public partial class OrderOperationsView : UserControl
    {
        public OrderOperationsView()
        {
            InitializeComponent();
        }
    }
}
