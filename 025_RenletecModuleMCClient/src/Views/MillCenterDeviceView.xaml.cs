using Prism.Regions;

namespace Renletec.Module.MC.Client.Views;

/// <summary>
/// Interaction logic for MillCenterDeviceView.xaml
/// </summary>
[ViewSortHint("40")]
public partial class MillCenterDeviceView
{
    /// <summary>
    /// The hint "40" compares as text and places this view before those hinted "61".
    /// </summary>
    public MillCenterDeviceView()
    {
        InitializeComponent();
    }
}
