/*
 * WPF code-behind for a user control that only loads its XAML and carries no Prism sort hint.
 */
using System.Windows.Controls;

namespace Renletec.Module.CompactView.Views
{
    public partial class ClientPortfolioCaptionView : UserControl
    {
        public ClientPortfolioCaptionView()
        {
            InitializeComponent();
        }
    }
}
