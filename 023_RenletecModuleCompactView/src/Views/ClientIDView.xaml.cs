/*
 * WPF code-behind for a user control whose Prism sort hint "10" orders it among views in a region.
 */
using Prism.Regions;
using System.Windows.Controls;

namespace Renletec.Module.CompactView.Views
{
    [ViewSortHint("10")]
    public partial class ClientIDView : UserControl
    {
        public ClientIDView()
        {
            InitializeComponent();
        }
    }
}
