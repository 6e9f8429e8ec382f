/*
 * Code-behind that just runs the generated XAML initialization on construction.
 */
using System.Windows.Controls;

namespace Renletec.BA.Common.Views
{
    public partial class FinishedView : UserControl
    {
        public FinishedView()
        {
            InitializeComponent();
        }
    }
}
