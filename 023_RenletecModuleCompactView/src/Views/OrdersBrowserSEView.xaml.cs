using System.Windows.Controls;

using Renletec.Common.Prism.Services;
using Renletec.Common.Utility.Windows;
using Renletec.Infrastructure;
using Renletec.Infrastructure.Extensions;
using Renletec.Infrastructure.Interactivity;
using Renletec.Module.CompactView.ViewModels;
using Renletec.Services;

using Prism.Regions;

using System.Linq;

namespace Renletec.Module.CompactView.Views
{
    /// <summary>
    /// Represents list of orders for client.
    /// </summary>
    [ViewSortHint("30")]
    public partial class OrdersBrowserSEView : UserControl, IZoneNavigationAware
    {
        readonly IApplicationService m_appService;

        public OrdersBrowserSEView(IApplicationService appService)
        {
            m_appService = appService;
            this.InitializeComponent();
        }

        #region IZoneAware

        /// <summary>
        /// Notification that this <see cref="IZoneNavigationAware"/> is being navigated to.
        /// </summary>
        /// <param name="zoneID">Zone id from where the navigation comes.</param>
        public void OnNavigatedToZone(string zoneID)
        {
            // The service can be null, and with a null service no layout is loaded or saved.
            if (m_appService == null)
            {
                return;
            }

            // The expander state is stored per zone, while the grid layout below uses a single UI
            // key, so column layout is shared across all zones.
            m_appService.LoadUser(gridExpander, CompactViewModule.GetPortfolioKey(zoneID), "OrderBrowserSE");
            m_appService.LoadUser(grid, Renletec.Infrastructure.SettingsConstants.GetUISettingsKey("OrderBrowserSE"));

            // The sorting is pushed only after the grid layout has been restored, so the view
            // model's client order sorting follows the restored grid sort.
            this.SyncGridSorting();
        }

        /// <summary>
        /// Notification that this <see cref="IZoneNavigationAware"/> is being navigated from.
        /// </summary>
        /// <param name="zoneID">Zone id from where the navigation comes.</param>
        public void OnNavigatingFromZone(string zoneID)
        {
            if (m_appService == null)
            {
                return;
            }

            m_appService.SaveUser(gridExpander, CompactViewModule.GetPortfolioKey(zoneID), "OrderBrowserSE");
            m_appService.SaveUser(grid, Renletec.Infrastructure.SettingsConstants.GetUISettingsKey("OrderBrowserSE"));
        }
        #endregion

        /// <summary>
        /// Does nothing when the DataContext is not an OrdersBrowserSEViewModel or when the grid
        /// has no current sort.
        /// </summary>
        private void SyncGridSorting()
        {
            var viewModel = this.DataContext as OrdersBrowserSEViewModel;
            if (viewModel != null)
            {
                var sort = grid.GetCurrentSortDescription();
                if (sort.HasValue)
                {
                    viewModel.Context.SetClientOrdersSorting(sort.Value);
                }
            }
        }
    }
}
