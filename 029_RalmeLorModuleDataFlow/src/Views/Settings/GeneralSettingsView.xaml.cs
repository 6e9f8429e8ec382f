/*
 * Code-behind for a settings view whose constructor loads its XAML markup through
 * InitializeComponent.
 */
using Prism.Regions;
using System.Windows.Controls;

namespace RalmeLor.Module.DataFlow.Views.Settings
{
    [ViewSortHint("00")]
    public partial class GeneralSettingsView : UserControl
    {
        public GeneralSettingsView()
        {
            InitializeComponent();
        }
    }
}
