/*
 * Code-behind for the remote control settings view, whose ViewSortHint places it among Prism
 * region views.
 */
using System.Windows.Controls;

using Prism.Regions;

namespace Renletec.Module.RemoteControl.Views
{
    /// <summary>
    /// RemoteControlSettingsView.xaml 的交互逻辑
    /// </summary>
    [ViewSortHint("31")]
    public partial class RemoteControlSettingsView : UserControl
    {
        public RemoteControlSettingsView()
        {
            InitializeComponent();
        }
    }
}
