/*
 * WPF settings control placed in order within a Prism region by its "65" sort hint.
 */
using Renletec.Module.Print.ViewModels.Settings;
using System.Windows;
using System.Windows.Controls;
using Prism.Regions;

namespace Renletec.Module.Print.Views.Settings;

[ViewSortHint("65")]
public partial class PrintFolderSettings : UserControl
{
    public PrintFolderSettings()
    {
        // Loads the XAML markup; named elements stay null until this call has run.
        InitializeComponent();
    }
}
