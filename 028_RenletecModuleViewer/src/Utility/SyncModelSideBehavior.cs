/*
 * Stamps one fixed ShapeDesign side onto every view in a Prism region, and onto its view model
 * where either implements IModelSideAware. Attach hooks the region's view collection through
 * CollectionChangedEventManager for views added later, then walks the views already present, so
 * views are covered whether they arrived before or after attaching. Region must be assigned before
 * Attach is called.
 */
using System;
using System.Collections.Specialized;
using Prism.Regions;
using Prism.Common;

using Rig.Interop.Core;
using Renletec.Services;

namespace Renletec.Module.Viewer.Utility
{
    internal class SyncModelSideBehavior : IRegionBehavior
    {
        #region Exported behavior name constants
        public const string BehaviorName = "ModelSideSyncBehavior";
        #endregion

        #region Construction
        public SyncModelSideBehavior(ShapeDesign side) { m_side = side; }
        #endregion

        #region Implementation of IRegionBehavior
        public IRegion Region { get; set; }
        /// <summary>
        /// The handler is registered before the existing views are walked, so a view added in
        /// between is not missed.
        /// </summary>
        public void Attach()
        {
            // Watch for view added events
            CollectionChangedEventManager.AddHandler(Region.Views, OnRegionViewsChanged);

            // Broadcast our initial settings for new views
            foreach (object view in Region.Views)
            {
                MvvmHelpers.ViewAndViewModelAction<IModelSideAware>(view, SetModelSide);
            }
        }
        #endregion

        #region Private handlers
        /// <summary>
        /// Only Add actions are handled; Replace and Reset changes pass through without any side
        /// being set.
        /// </summary>
        private void OnRegionViewsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // If a new view is added; set it's side assignment
            if ( NotifyCollectionChangedAction.Add == e.Action)
            {
                foreach (object view in e.NewItems)
                {
                    MvvmHelpers.ViewAndViewModelAction<IModelSideAware>(view, SetModelSide);
                }
            }
        }
        private void SetModelSide(IModelSideAware target)
        {
            // Store the configured side into the target
            target.Side = m_side;
        }
        #endregion

        #region Private fields
        /// <summary>
        /// Fixed at construction, so one behavior instance always assigns the same side to its
        /// region's views.
        /// </summary>
        private readonly ShapeDesign m_side;
        #endregion
    }
}
