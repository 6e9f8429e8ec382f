/*
 * WPF user control built from XAML; Prism's ViewSortHint "15" orders it among region views.
 */
using System.Windows.Controls;
using Prism.Regions;

namespace Renletec.Module.EngineSettings.Views
{
    [ViewSortHint("15")]
    public partial class ViewerSettingsView : UserControl
    {
        public ViewerSettingsView()
        {
            // Loads the paired XAML, which builds the control's content.
            InitializeComponent();
        }
    }
}
