/*
 * Keeps a WPF StackPanel's children in step with a Prism region's views. Adapt fills the empty
 * panel with the region's current FrameworkElement views, then subscribes to the views collection.
 * From then on the handler mirrors adds, removes and resets onto the panel. The region created for
 * this adapter is an AllActiveRegion, matching a panel that shows every view at once.
 */
using Prism.Regions;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Renletec.Common.Prism.Regions
{
    public class StackPanelRegionAdapter : RegionAdapterBase<StackPanel>
    {
        #region Ctor

        public StackPanelRegionAdapter(
            IRegionBehaviorFactory behaviorFactory) : base(behaviorFactory)
        {
        }

        #endregion

        #region Overrides

        protected override void Adapt(
            IRegion region,
            StackPanel regionTarget)
        {
            if (region == null)
                throw new ArgumentNullException(nameof(region));

            if (regionTarget == null)
                throw new ArgumentNullException(nameof(regionTarget));

            // The panel's children must come only from the region, so a panel that already has any
            // child is rejected.
            if (regionTarget.Children.Count != 0)
                throw new InvalidOperationException("StackPanel should be empty");

            // Views that are not FrameworkElements are skipped, here and in every later sync.
            foreach (object item in region.Views.OfType<FrameworkElement>())
            {
                regionTarget.Children.Add((UIElement)item);
            }

            // The lambda captures this region and panel, so the shared handler knows which pair to
            // update.
            region.Views.CollectionChanged += (s, e) => OnRegionViewsCollectionChanged(region, regionTarget, e);
        }

        protected override IRegion CreateRegion()
        {
            return new AllActiveRegion();
        }

        #endregion

        #region Funcs

        private void OnRegionViewsCollectionChanged(
            IRegion region,
            StackPanel regionTarget,
            NotifyCollectionChangedEventArgs e)
        {
            // Only Add, Remove and Reset are handled; Replace and Move leave the panel unchanged.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (object item in e.NewItems.OfType<FrameworkElement>())
                {
                    regionTarget.Children.Add((UIElement)item);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (object item in e.OldItems.OfType<FrameworkElement>())
                {
                    regionTarget.Children.Remove((UIElement)item);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // Reset events carry no item lists, so the panel is rebuilt from the region's
                // current views.
                regionTarget.Children.Clear();

                foreach (object item in region.Views.OfType<FrameworkElement>())
                {
                    regionTarget.Children.Add((UIElement)item);
                }
            }
        }

        #endregion
    }
}
