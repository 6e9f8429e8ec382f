/*
 * Code-behind for a WPF user control whose constructor only builds the layout declared in its
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Rig.Module.VSpike.UI.Views
{
    /// <summary>
    /// GeoImportDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class GeoImportDialog : UserControl
    {
        public GeoImportDialog()
        {
            InitializeComponent();
        }
    }
}
