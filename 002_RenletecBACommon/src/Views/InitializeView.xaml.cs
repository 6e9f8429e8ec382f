/*
 * Code-behind for a control whose content comes entirely from XAML.
 */
using System.Windows.Controls;

namespace Renletec.BA.Common.Views
{
    public partial class InitializeView : UserControl
    {
        public InitializeView()
        {
            InitializeComponent();
        }
    }
}
