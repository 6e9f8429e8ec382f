/*
 * Code-behind that only loads its XAML; Prism's ViewSortHint string orders this view within a
 * region.
 */
using Prism.Regions;

namespace Renletec.Module.MC.Client.Views;

[ViewSortHint("61")]
public partial class MillCenterSEOperationsView
{
    public MillCenterSEOperationsView()
    {
        InitializeComponent();
    }
}
