/*
 * WPF code-behind for a user control carrying the same Prism sort hint "10" as ClientIDView.
 */
using Prism.Regions;
using System.Windows.Controls;

namespace Renletec.Module.CompactView.Views
{
    [ViewSortHint("10")]
    public partial class ClientNameView : UserControl
    {
        public ClientNameView()
        {
            InitializeComponent();
        }
    }
}
