/*
 * Hosts the designer view and ties it to the rest of the app: the constructor gives it the zone
 * navigation service and hands its left and right panes to the extensibility service. Zone
 * navigation calls go straight through to the designer, and this view's active state is copied to
 * it on initialization and on every change.
 */
using System;
using System.Windows.Controls;
using Prism;
using Renletec.Common.Prism.Services;
using Renletec.Module.Viewer.Services;

namespace Renletec.Module.Viewer.Views
{
    /// <summary>
    /// The main modeller view.
    /// </summary>
    public partial class ModelMainView : UserControl, IActiveAware, IZoneNavigationAware
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="navigationService">Navigation service to control views</param>
        /// <param name="extensibility">Extensibility for extended UI</param>
        public ModelMainView( IZoneNavigationService navigationService, ModellerViewExtensibility extensibility )
        {
            // Must run before the designView calls below, because it builds the XAML-named
            // designView that they use.
            InitializeComponent();

            // Initialize stuff
            designView.InitializeNavigation( navigationService );

            // Init extensibility stuff
            extensibility.SetView( designView.LeftView, designView.RightView );
        }

        /// <inheritdoc />
        protected override void OnInitialized( EventArgs e )
        {
            base.OnInitialized( e );

            // Pass the initial active state on to the design view
            UpdateActive();
        }

        #region IActiveAware Implementation

        /// <inheritdoc cref="IActiveAware.IsActive" />
        public bool IsActive
        {
            get { return m_isActive; }
            set
            {
                // Returning on an unchanged value stops IsActiveChanged from firing when nothing
                // changed.
                if( m_isActive == value )
                    return;

                m_isActive = value;

                // The designer is updated before the event is raised, so handlers see it already
                // in the new state.
                UpdateActive();

                if( IsActiveChanged != null )
                    IsActiveChanged( this, EventArgs.Empty );
            }
        }

        /// <inheritdoc />
        public event EventHandler IsActiveChanged;

        #endregion

        #region IZoneNavigationAware Implementation

        /// <inheritdoc />
        public void OnNavigatingFromZone( string zoneID )
        {
            designView.OnNavigatingFromZone( zoneID );
        }

        /// <inheritdoc />
        public void OnNavigatedToZone( string zoneID )
        {
            designView.OnNavigatedToZone( zoneID );
        }

        #endregion

        private void UpdateActive()
        {
            designView.IsActive = m_isActive;
        }

        /// <summary>
        /// Starts false.
        /// </summary>
        private bool m_isActive;
    }
}
