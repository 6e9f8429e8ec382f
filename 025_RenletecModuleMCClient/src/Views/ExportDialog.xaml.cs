namespace Renletec.Module.MC.Client.Views;

/// <summary>
/// Interaction logic for ExportDialog.xaml
/// </summary>
public partial class ExportDialog
{
    public ExportDialog()
    {
        // Builds the controls from the XAML. targetEmail is null until this call returns.
        InitializeComponent();
    }
}
