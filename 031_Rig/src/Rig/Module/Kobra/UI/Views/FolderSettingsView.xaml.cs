using Prism.Regions;
using System.Windows;
using System.Windows.Controls;

namespace Rig.Module.Kobra.UI.Views
{
    /// <summary>
    /// Interaction logic for FolderSettingsView.xaml
    /// </summary>
    [ViewSortHint("71")]
    public partial class FolderSettingsView : UserControl
    {
        #region Constructor

        /// <summary>
        /// Create a new instance of <see cref="FolderSettingsView"/>
        /// </summary>
        public FolderSettingsView()
        {
            // Loads the layout from FolderSettingsView.xaml; named elements from the markup stay
            // null until this has run.
            this.InitializeComponent();
        }

        #endregion
    }
}
