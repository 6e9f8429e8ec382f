namespace Renletec.Module.CompactView.Views
{
    using System.Windows.Controls;

    using Renletec.Common.Prism.Services;
    using Renletec.Infrastructure;
    using Renletec.Infrastructure.Extensions;
    using Renletec.Infrastructure.Interactivity;

    using Prism.Regions;

    /// <summary>
    /// View with interractive controls.
    /// </summary>
    [ViewSortHint("10")]
    public partial class ClientCompactEditorView : UserControl, IZoneNavigationAware
    {
        #region constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ClientCompactEditorView"/> class.
        /// </summary>
        public ClientCompactEditorView(IApplicationService applicationService)
        {
            m_appService = applicationService;
            this.InitializeComponent();
        }
        #endregion

        #region IZoneAware

        /// <summary>
        /// Notification that this <see cref="IZoneNavigationAware"/> is being navigated to.
        /// </summary>
        /// <param name="zoneID">Zone id from where the navigation comes.</param>
        public void OnNavigatedToZone(string zoneID)
        {
            // Expander state is loaded from the key of the zone being entered, which keeps the
            // layout separate per zone.
            m_appService.LoadUser(this.expander, CompactViewModule.GetPortfolioKey(zoneID), "ClientEditor");
        }

        /// <summary>
        /// Notification that this <see cref="IZoneNavigationAware"/> is being navigated from.
        /// </summary>
        /// <param name="zoneID">Zone id from where the navigation comes.</param>
        public void OnNavigatingFromZone(string zoneID)
        {
            // State is saved under the same zone key and "ClientEditor" part name used when
            // loading, so the two names must stay identical.
            m_appService.SaveUser(this.expander, CompactViewModule.GetPortfolioKey(zoneID), "ClientEditor");
        }
        #endregion

        readonly IApplicationService m_appService;
    }
}
