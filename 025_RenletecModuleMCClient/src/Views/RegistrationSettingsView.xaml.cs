/*
 * Code-behind that builds its XAML; the ViewSortHint string sets this view's position in region
 * ordering.
 */
using Prism.Regions;

namespace Renletec.Module.MC.Client.Views;

[ViewSortHint("61")]
public partial class RegistrationSettingsView
{
    public RegistrationSettingsView()
    {
        InitializeComponent();
    }
}
