using System.Windows;
using Prism.Regions;

namespace Renletec.Module.Viewer.Views.Infobar
{
    /// <summary>
    /// Interaction logic for CompatWarningView.xaml
    /// </summary>
    [ViewSortHint( "31" )]
    public partial class CompatWarningView
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public CompatWarningView()
        {
            // The view's order comes from ViewSortHint, compared as text: "31" precedes "4".
            InitializeComponent();
        }
    }
}
