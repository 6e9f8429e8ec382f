/*
 * Code-behind for a settings view that shares hint "00" with the general settings view.
 */
using Prism.Regions;
using System.Windows.Controls;

namespace RalmeLor.Module.DataFlow.Views.Settings
{
    [ViewSortHint("00")]
    public partial class FolderSettingsView : UserControl
    {
        public FolderSettingsView()
        {
            InitializeComponent();
        }
    }
}
