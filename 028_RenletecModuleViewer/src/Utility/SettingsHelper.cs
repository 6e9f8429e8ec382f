using System;
using Prism.Services;
using Prism.Events;

using Renletec.Common.Prism.Services;
using Renletec.DAL;
using Renletec.DAL.Models;
using Renletec.Infrastructure;

namespace Renletec.Module.Viewer.Utility
{
    /// <summary>
    /// This class provides the same basic settings to simulated view
    /// </summary>
    static internal class SettingsHelper
    {
        #region Construction
        static SettingsHelper()
        {
            // Settings exist from the first use of the type, but hold loaded values only after
            // Initialize.
            Settings = InstanceOf<ViewerSettings>.Create();
        }
        #endregion

        #region Public methods
        /// <summary>
        /// This must run before any view activates, because views read Settings when they activate.
        /// </summary>
        static public void Initialize(IEventAggregator eventAggregator, ISettingsManager settingsManager)
        {
            // Go load our settings; we have to do this before any of our views activate themselves
            m_eventAggregator = eventAggregator;
            // OnSettingsChanged runs on the publisher's thread, not necessarily the UI thread.
            m_tokenSettings = eventAggregator.GetEvent<SettingsChangedEvent>().Subscribe(OnSettingsChanged, ThreadOption.PublisherThread, true);
            Settings.Load(settingsManager);
        }
        static public void Shutdown()
        {
            // Shutdown without Initialize, or called twice, skips the unsubscribe and only clears
            // the fields.
            if (null != m_eventAggregator)
            {
                m_eventAggregator.GetEvent<SettingsChangedEvent>().Unsubscribe(m_tokenSettings);
            }
            m_tokenSettings = null;
            m_eventAggregator = null;
        }
        #endregion

        #region Private methods
        static private void OnSettingsChanged(ISettingsManager manager)
        {
            // One or more of our view settings changed
            Settings.Load(manager);
        }
        #endregion

        #region Private fields
        static public readonly ViewerSettings Settings;

        static private SubscriptionToken m_tokenSettings = null;
        static private IEventAggregator m_eventAggregator = null;
        #endregion
    }
}
