/*
 * Shows the main chromeless window, with its XAML bindings resolving against the root view model
 * passed to the constructor.
 */
using Renletec.BA.Common.ViewModels;
using Renletec.Style.Controls;

namespace Renletec.JalvaRa.View
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : ChromelessWindow
    {
        public MainWindow(RootViewModel viewModel)
        {
            DataContext = viewModel;

            InitializeComponent();
        }

        /// <summary>
        /// Yields null if DataContext is later replaced with something other than a RootViewModel.
        /// </summary>
        public RootViewModel ViewModel => DataContext as RootViewModel;
    }
}
