namespace Renletec.Module.CompactView.Views
{
    using System.Linq;
    using System.Windows.Controls;

    using Renletec.Common.Prism.Services;
    using Renletec.Infrastructure;
    using Renletec.Infrastructure.Extensions;
    using Renletec.Infrastructure.Interactivity;
    using Renletec.Module.CompactView.ViewModels;

    /// <summary>
    /// Represents portfolio of client.
    /// </summary>
    public partial class ClientCompactView : UserControl, IZoneNavigationAware
    {
        readonly IApplicationService m_appService;

        #region constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ClientCompactView"/> class.
        /// </summary>
        public ClientCompactView(IApplicationService applicationService)
        {
            m_appService = applicationService;
            this.InitializeComponent();
        }
        #endregion

        #region public

        /// <summary>
        /// Gets or sets the view model.
        /// </summary>
        /// <value>The view model.</value>
        public ClientCompactViewModel ViewModel
        {
            get { return this.DataContext as ClientCompactViewModel; }
            set { this.DataContext = value; }
        }
        #endregion


        #region IZoneAware

        /// <summary>
        /// Notification that this <see cref="IZoneNavigationAware"/> is being navigated to.
        /// </summary>
        /// <param name="zoneId">Zone id from where the navigation comes.</param>
        public void OnNavigatedToZone(string zoneId)
        {
            // The last argument is false only in ModellerZone, so the expander default there
            // differs from every other zone; the other three files pass no such argument.
            m_appService.LoadUser(this.expander, CompactViewModule.GetPortfolioKey(zoneId), "ClientView", zoneId != "ModellerZone");
        }

        /// <summary>
        /// Notification that this <see cref="IZoneNavigationAware"/> is being navigated from.
        /// </summary>
        /// <param name="zoneId">Zone id from where the navigation comes.</param>
        public void OnNavigatingFromZone(string zoneId)
        {
            // Saving passes no default value because it writes the current state rather than
            // falling back to one.
            m_appService.SaveUser(this.expander, CompactViewModule.GetPortfolioKey(zoneId), "ClientView");
        }
        #endregion
    }
}
