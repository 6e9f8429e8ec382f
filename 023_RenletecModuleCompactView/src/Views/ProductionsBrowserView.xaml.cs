/*
 * Restores and saves the user's layout of the productions browser's expander and grid when the
 * zone is entered and left. After loading, it hands the restored grid sort to the context, so the
 * order's productions are sorted to match the grid.
 */
using System.ComponentModel;
using System.Windows.Controls;
using Renletec.Common.Prism.Services;
using Renletec.Common.Utility.Windows;
using Renletec.Infrastructure;
using Renletec.Infrastructure.Extensions;
using Renletec.Module.CompactView.ViewModels;

namespace Renletec.Module.CompactView.Views
{
    /// <summary>
    /// Interaction logic for ProductionsBrowserView.xaml
    /// </summary>
    public partial class ProductionsBrowserView
        : UserControl, IZoneNavigationAware
    {
        //
        // constructors
        //

        public ProductionsBrowserView(IApplicationService appService)
        {
            m_appService = appService;

            InitializeComponent();
        }

        //
        // IZoneNavigationAware
        //

        public void OnNavigatedToZone(string zoneID)
        {
            // Without an application service, the view neither loads nor stores any layout.
            if(m_appService == null)
                return;

            // The expander state is stored per zone through its portfolio key, while the grid's
            // settings key does not depend on the zone.
            m_appService.LoadUser(expander, CompactViewModule.GetPortfolioKey(zoneID), "ProductionBrowser", true);

            m_appService.LoadUser(grid, SettingsConstants.GetUISettingsKey("ProductionBrowser"));
            // Called only after the grid layout is restored, so the context takes over the sort
            // that was loaded.
            SyncGridSorting();
        }
        public void OnNavigatingFromZone(string zoneID)
        {
            if(m_appService == null)
                return;

            // The keys match the ones used in OnNavigatedToZone; if they differ, the saved layout
            // is never read back.
            m_appService.SaveUser(expander, CompactViewModule.GetPortfolioKey(zoneID), "ProductionBrowser");
            m_appService.SaveUser(grid, SettingsConstants.GetUISettingsKey("ProductionBrowser"));
        }

        //
        // private helpers
        //

        private void SyncGridSorting()
        {
            ProductionsBrowserViewModel viewModel = DataContext as ProductionsBrowserViewModel;

            if(viewModel != null)
            {
                // A missing sort or a DataContext of another type leaves the context's production
                // sorting as it was.
                SortDescription? sort = grid.GetCurrentSortDescription();
                
                if(sort != null)
                    viewModel.Context.SetOrderProductionsSorting((SortDescription) sort);
            }
        }

        //
        // data
        //

        private readonly IApplicationService m_appService;
    }
}
