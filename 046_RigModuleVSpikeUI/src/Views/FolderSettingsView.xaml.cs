/*
 * Code-behind for a WPF user control; Prism orders it among a region's views by its sort hint
 * string "70".
 */
using Prism.Regions;
using System.Windows.Controls;

namespace Rig.Module.VSpike.UI.Views
{
    /// <summary>
    /// FolderSettingsView.xaml の相互作用ロジック
    /// </summary>
    [ViewSortHint("70")]
    public partial class FolderSettingsView : UserControl
    {
        public FolderSettingsView()
        {
            InitializeComponent();
        }
    }
}
