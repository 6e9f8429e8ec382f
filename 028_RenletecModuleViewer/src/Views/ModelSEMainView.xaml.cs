using System;
using System.Windows;
using System.Windows.Controls;
using Prism;

using Renletec.Common.Prism.Services;
using Renletec.Module.Viewer.Services;

namespace Renletec.Module.Viewer.Views
{
    /// <summary>
    /// The main view for the model SE module.
    /// </summary>
    public partial class ModelSEMainView : UserControl, IActiveAware, IZoneNavigationAware
    {
        #region Construction
        /// <summary>
        /// Extensibility receives the two foot views after InitializeComponent, so designView and
        /// its LeftView and RightView already exist.
        /// </summary>
        public ModelSEMainView(IZoneNavigationService navigationService, ModellerViewExtensibility extensibility )
        {
            InitializeComponent();

            this.designView.InitializeNavigation(navigationService);
            extensibility.SetView(this.designView.LeftView, this.designView.RightView);
        }
        #endregion

        #region Implementation of IActiveAware
        /// <summary>
        /// Gets or sets a value indicating whether this instance is active.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return m_isActive;
            }
            set
            {
                if (m_isActive != value)
                {
                    m_isActive = value;
                    // The child view is updated before IsActiveChanged fires, so handlers see
                    // designView already in the new state.
                    UpdateActive();

                    var handler = IsActiveChanged;
                    if (null != handler)
                    {
                        handler(this, EventArgs.Empty);
                    }
                }
            }
        }
        /// <summary>
        /// Occurs when the value of the <see cref="IsActive" /> property changes.
        /// </summary>
        public event EventHandler IsActiveChanged;
        #endregion

        #region Implementation of FrameworkElement
        /// <summary>
        /// Raises the <see cref="E:InitializeComponent" /> event. This method is invoked whenever <see cref="P:IsInitialized" /> is set to true internally.
        /// </summary>
        /// <param name="e">The <see cref="T:RoutedEventArgs" /> that contains the event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // IsActive may be set before the control is initialized; this pushes the stored state
            // to designView once it is ready.
            UpdateActive();
        }
        #endregion

        #region Implementation of IZoneNavigationAware
        /// <summary>
        /// Invoked to notify the navigation system that the zone to which this instance is bound is getting hidden.
        /// </summary>
        /// <param name="zoneID"></param>
        public void OnNavigatingFromZone(string zoneID)
        {
            (this.designView as IZoneNavigationAware).OnNavigatingFromZone(zoneID);
        }
        /// <summary>
        /// Invoked to notify the navigation system that this instance is shown within a zone.
        /// </summary>
        public void OnNavigatedToZone(string zoneID)
        {
            (this.designView as IZoneNavigationAware).OnNavigatedToZone(zoneID);
            // The ergonomic overlay and layers render groups are shown only in ModellerZone and
            // are hidden in every other zone, on both feet.
            bool showOverlay = (zoneID == "ModellerZone");
            this.designView.LeftView.EnableRenderGroup(Rig.Interop.RenderGroup.ErgonomicOverlay, showOverlay);
            this.designView.LeftView.EnableRenderGroup(Rig.Interop.RenderGroup.Layers, showOverlay);
            this.designView.RightView.EnableRenderGroup(Rig.Interop.RenderGroup.ErgonomicOverlay, showOverlay);
            this.designView.RightView.EnableRenderGroup(Rig.Interop.RenderGroup.Layers, showOverlay);
        }
        #endregion

        #region Private methods
        private void UpdateActive()
        {
            // The flag is forwarded to designView every time, even when it has not changed.
            this.designView.IsActive = m_isActive;
        }
        #endregion

        #region Private fields
        private bool m_isActive;
        #endregion
    }
}
