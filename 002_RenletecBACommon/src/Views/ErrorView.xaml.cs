/*
 * Code-behind whose only work is loading the control's XAML-defined content.
 */
using System.Windows.Controls;

namespace Renletec.BA.Common.Views
{
    public partial class ErrorView : UserControl
    {
        public ErrorView()
        {
            InitializeComponent();
        }
    }
}
