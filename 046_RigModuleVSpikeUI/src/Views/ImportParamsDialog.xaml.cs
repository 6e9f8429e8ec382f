/*
 * Code-behind for a WPF user control; the constructor just loads its XAML-declared content through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Rig.Module.VSpike.UI.Views
{
    /// <summary>
    /// ImportParamsDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class ImportParamsDialog : UserControl
    {
        public ImportParamsDialog()
        {
            InitializeComponent();
        }
    }
}
