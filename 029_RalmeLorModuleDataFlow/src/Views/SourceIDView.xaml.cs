/*
 * Code-behind for a WPF view whose hint "01" sorts between "00" and "10".
 */
using Prism.Regions;
using System.Windows.Controls;

namespace RalmeLor.Module.DataFlow.Views
{
    [ViewSortHint("01")]
    public partial class SourceIDView : UserControl
    {
        public SourceIDView()
        {
            InitializeComponent();
        }
    }
}
