/*
 * WPF code-behind for a user control whose Prism sort hint "20" sorts it after views hinted "10".
 */
using Prism.Regions;
using System.Windows.Controls;

namespace Renletec.Module.CompactView.Views
{
    [ViewSortHint("20")]
    public partial class OrderIDView : UserControl
    {
        public OrderIDView()
        {
            InitializeComponent();
        }
    }
}
