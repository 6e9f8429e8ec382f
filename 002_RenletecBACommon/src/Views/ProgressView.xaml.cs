/*
 * Code-behind that only initializes the control's content from its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Renletec.BA.Common.Views
{
    public partial class ProgressView : UserControl
    {
        public ProgressView()
        {
            InitializeComponent();
        }
    }
}
