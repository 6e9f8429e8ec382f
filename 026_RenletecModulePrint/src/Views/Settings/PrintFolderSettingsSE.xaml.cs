/*
 * WPF settings control whose constructor loads its XAML markup and whose sort hint "65" orders it
 * in a Prism region.
 */
using System.Windows.Controls;
using Renletec.Module.Print.ViewModels.Settings;
using Prism.Regions;

namespace Renletec.Module.Print.Views.Settings;

[ViewSortHint("65")]
public partial class PrintFolderSettingsSE : UserControl
{
    public PrintFolderSettingsSE()
    {
        InitializeComponent();
    }
}
