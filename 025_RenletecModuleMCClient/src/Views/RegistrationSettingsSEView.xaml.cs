/*
 * Loads its XAML layout; the ViewSortHint value places it among other views sharing a region.
 */
using Prism.Regions;

namespace Renletec.Module.MC.Client.Views;

[ViewSortHint("61")]
public partial class RegistrationSettingsSEView
{
    public RegistrationSettingsSEView()
    {
        InitializeComponent();
    }
}
