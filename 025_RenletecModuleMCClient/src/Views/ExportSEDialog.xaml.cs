namespace Renletec.Module.MC.Client.Views;

/// <summary>
/// Interaction logic for ExportSEDialog.xaml
/// </summary>
public partial class ExportSEDialog
{
    public ExportSEDialog()
    {
        // Builds the controls from the XAML. targetEmail is null until this call returns.
        InitializeComponent();
    }
}
