/*
 * Code-behind that only loads this control's XAML layout when constructed.
 */
using System.Windows.Controls;

namespace Renletec.BA.Common.Views
{
    public partial class LayoutView : UserControl
    {
        public LayoutView()
        {
            InitializeComponent();
        }
    }
}
