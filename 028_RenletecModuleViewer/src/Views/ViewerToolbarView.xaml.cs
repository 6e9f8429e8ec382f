using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using Prism.Regions;

namespace Renletec.Module.Viewer.Views
{
    /// <summary>
    /// Toolbar for viewer module.
    /// </summary>
    [ViewSortHint("00")]
    public partial class ViewerToolbarView : UserControl
    {
        #region Construction
        public ViewerToolbarView()
        {
            InitializeComponent();

            // Listen for changes to the view's region
            DependencyPropertyDescriptor d = DependencyPropertyDescriptor.FromProperty(RegionManager.RegionManagerProperty, typeof(ViewerToolbarView));
            // AddValueChanged holds a strong reference to this view through the descriptor, so the
            // handler stays attached for as long as the property system keeps it.
            d.AddValueChanged(this, OnRegionManagerChanged);
        }
        #endregion

        #region Private handlers
        private void ContextMenu_Loaded( object sender, RoutedEventArgs e)
        {
            // The borrowed context menu can be nested within other regions. Make sure we get it initialized
            DependencyObject o = sender as DependencyObject;
            if (null != o)
            {
                // Assign the region manager and region name
                RegionManager.SetRegionManager(o, RegionManager.GetRegionManager(this));
                // The context menu is not in the visual tree, so it does not inherit the region
                // manager. The menu is given the same manager and region name as the toolbar by
                // hand.
                RegionManager.SetRegionName(o, "renletec://model/editor/toolbar/cfg");
            }
        }
        private void OnRegionManagerChanged(object sender, EventArgs e)
        {
            // The borrowed context menu can be nested within other regions. Make sure we get it initialized
            RegionManager.SetRegionManager(settingsMenu, RegionManager.GetRegionManager(this));
            // This runs whenever the toolbar's region manager changes, so the menu region always
            // follows the current manager.
            RegionManager.SetRegionName(settingsMenu, "renletec://model/editor/toolbar/cfg");
        }
        #endregion
    }
}
