using System.Windows;
using System.Windows.Controls;
using Renletec.Module.Print.ViewModels;

namespace Renletec.Module.Print.Views;

/// <summary>
/// The report dialog: its view model shows the reports in the dialog's report viewer.
/// </summary>
public partial class PrintView : UserControl
{
    public PrintView()
    {
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is PrintViewModel viewModel)
        {
            viewModel.CurrentViewer = m_viewer;
        }
    }
}
