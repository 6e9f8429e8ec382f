/*
 * Makes the active state of the views in a region, and of their view models that implement
 * IActiveAware, follow a master IActiveAware object. The constructor subscribes to the master's
 * IsActiveChanged. Attach listens to the region's views and performs a first sync. Each later
 * change pushes master.IsActive down again.
 */
using Prism;
using Prism.Common;
using Prism.Regions;
using System;
using System.Collections.Specialized;

namespace Renletec.Common.Prism.Regions
{
    public class SyncActiveStateBehavior : IRegionBehavior
    {
        #region Constants

        public const string BehaviorKey = "SyncActiveStateBehavior";

        #endregion

        #region Fields

        private IActiveAware m_master;

        #endregion

        #region Ctor

        public SyncActiveStateBehavior(IActiveAware master)
        {
            m_master = master;
            m_master.IsActiveChanged += OnMasterActiveStateChanged;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Must be set before Attach, which reads its Views.
        /// </summary>
        public IRegion Region { get; set; }

        #endregion

        #region Funcs

        #region IRegionBehavior

        public void Attach()
        {
            // CollectionChangedEventManager holds the handler weakly, so this subscription does
            // not keep the behavior alive.
            CollectionChangedEventManager.AddHandler(Region.Views, OnCollectionChanged);
            SyncRegionState();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // Only newly added items are synced; removed views keep whatever state they had.
                foreach (var item in e.NewItems)
                    MvvmHelpers.ViewAndViewModelAction<IActiveAware>(item, SyncActiveState);
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                SyncRegionState();
            }
        }

        private void OnMasterActiveStateChanged(object sender, EventArgs e)
        {
            SyncRegionState();
        }

        #endregion

        private void SyncActiveState(IActiveAware target)
        {
            // The flag is copied both ways, so the master going inactive deactivates every synced
            // view.
            target.IsActive = m_master.IsActive;
        }

        private void SyncRegionState()
        {
            foreach (var item in Region.Views)
                MvvmHelpers.ViewAndViewModelAction<IActiveAware>(item, SyncActiveState);
        }

        #endregion
    }
}
