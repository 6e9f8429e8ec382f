/*
 * WPF view that loads its XAML layout; Prism orders it among region views by hint "71".
 */
using System.Windows.Controls;
using Prism.Regions;

namespace Rig.Module.RSscan.UI.Views
{
    [ViewSortHint("71")]
    public partial class FolderSettingsView : UserControl
    {
        public FolderSettingsView()
        {
            InitializeComponent();
        }
    }
}
