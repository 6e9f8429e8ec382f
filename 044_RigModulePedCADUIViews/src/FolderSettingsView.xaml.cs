using System.Windows.Controls;
using Prism.Regions;

namespace Rig.Module.PedCAD.UI.Views;

/// <summary>
/// Interaction logic for FolderSettingsView.xaml
/// </summary>
[ViewSortHint("71")]
public partial class FolderSettingsView : UserControl
{
    public FolderSettingsView()
    {
        // Loads the paired XAML layout; without it the page shows nothing.
        InitializeComponent();
    }
}
