using Prism.Regions;

namespace Renletec.Module.MC.Client.Views;

/// <summary>
/// Interaction logic for MillCenterOperationsView.xaml
/// </summary>
[ViewSortHint("61")]
public partial class MillCenterOperationsView
{
    /// <summary>
    /// This view shares the hint "61" with the settings views. Hints compare as text, not numbers.
    /// </summary>
    public MillCenterOperationsView()
    {
        InitializeComponent();
    }
}
