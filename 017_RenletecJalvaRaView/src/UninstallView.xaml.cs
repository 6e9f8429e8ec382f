using System.Windows.Controls;

namespace Renletec.JalvaRa.View
{
    /// <summary>
    /// Interaction logic for UninstallView.xaml
    /// </summary>
    public partial class UninstallView : UserControl
    {
        /// <summary>
        /// Without InitializeComponent the control shows none of the markup's layout.
        /// </summary>
        public UninstallView()
        {
            InitializeComponent();
        }
    }
}
