/*
 * Code-behind that only builds this control's content from its XAML markup.
 */
using System.Windows.Controls;

namespace Renletec.BA.Common.Views
{
    public partial class DowngradeView : UserControl
    {
        public DowngradeView()
        {
            InitializeComponent();
        }
    }
}
