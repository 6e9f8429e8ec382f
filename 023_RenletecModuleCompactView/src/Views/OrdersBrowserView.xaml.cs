/*
 * Restores and saves the user's layout of the orders browser's expander and grid as the zone is
 * entered and left. After loading, it passes the restored grid sort to the context, so the client
 * orders are sorted the same way.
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
    /// Interaction logic for OrdersBrowserView.xaml
    /// </summary>
    public partial class OrdersBrowserView
        : UserControl, IZoneNavigationAware
    {
        //
        // constructors
        //

        public OrdersBrowserView(IApplicationService appService)
        {
            m_appService = appService;

            InitializeComponent();
        }

        //
        // IZoneNavigationAware
        //

        public void OnNavigatedToZone(string zoneID)
        {
            // Without an application service, no layout is restored or saved.
            if(m_appService == null)
                return;

            // The expander state is keyed by the zone's portfolio key, so each zone keeps its own;
            // the grid uses one settings key whatever the zone.
            m_appService.LoadUser(gridExpander, CompactViewModule.GetPortfolioKey(zoneID), "OrderBrowser", true);

            m_appService.LoadUser(grid, SettingsConstants.GetUISettingsKey("OrderBrowser"));
            // Runs after the grid layout is loaded, so the context receives the restored sort and
            // not the earlier one.
            SyncGridSorting();
        }
        public void OnNavigatingFromZone(string zoneID)
        {
            if(m_appService == null)
                return;

            // Saved under the same keys that are used on load; changing either key loses the
            // stored layout.
            m_appService.SaveUser(gridExpander, CompactViewModule.GetPortfolioKey(zoneID), "OrderBrowser");
            m_appService.SaveUser(grid, SettingsConstants.GetUISettingsKey("OrderBrowser"));
        }

        //
        // private helpers
        //

        private void SyncGridSorting()
        {
            OrdersBrowserViewModel viewModel = DataContext as OrdersBrowserViewModel;

            if(viewModel != null)
            {
                // With no current sort, or with a DataContext of another type, the context's
                // sorting is left unchanged.
                SortDescription? sort = grid.GetCurrentSortDescription();
                
                if(sort != null)
                    viewModel.Context.SetClientOrdersSorting((SortDescription) sort);
            }
        }

        //
        // data
        //

        private readonly IApplicationService m_appService;
    }
}
