/*
 * Code-behind of the settings command bar; App registers its view model.
 */
using System.Windows.Controls;

namespace Renletec.Views
{
    public partial class SettingsOperationsView : UserControl
    {
        public SettingsOperationsView()
        {
            InitializeComponent();
        }
    }
}
