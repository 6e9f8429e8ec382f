/*
 * Code-behind for a WPF view whose hint "00" sorts ahead of "01", "10" and "20".
 */
using Prism.Regions;
using System.Windows.Controls;

namespace RalmeLor.Module.DataFlow.Views
{
    [ViewSortHint("00")]
    public partial class FileInfoView : UserControl
    {
        public FileInfoView()
        {
            InitializeComponent();
        }
    }
}
