using Prism.Regions;

namespace Renletec.Module.MC.Client.Views;

/// <summary>
/// Interaction logic for FolderSettingsView.xaml
/// </summary>
[ViewSortHint("61")]
public partial class FolderSettingsView
{
    /// <summary>
    /// Prism compares sort hints as strings, so "61" comes after "40".
    /// </summary>
    public FolderSettingsView()
    {
        InitializeComponent();
    }
}
