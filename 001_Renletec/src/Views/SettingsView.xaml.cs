/*
 * Code-behind of the settings zone's workspace view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Renletec.Views
{
    public partial class SettingsView : UserControl
    {
        public SettingsView()
        {
            InitializeComponent();
        }
    }
}
