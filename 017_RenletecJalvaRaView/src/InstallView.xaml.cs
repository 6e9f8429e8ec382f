using System.Windows.Controls;

namespace Renletec.JalvaRa.View
{
    /// <summary>
    /// Interaction logic for InstallView.xaml
    /// </summary>
    public partial class InstallView : UserControl
    {
        /// <summary>
        /// Layout and child controls come only from the markup that InitializeComponent loads.
        /// </summary>
        public InstallView()
        {
            InitializeComponent();
        }
    }
}
