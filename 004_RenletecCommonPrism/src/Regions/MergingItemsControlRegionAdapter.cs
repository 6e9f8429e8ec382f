using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls;
using Prism.Regions;

namespace Renletec.Common.Prism.Regions
{
    /// <summary>
    /// Adds the region's views after the items the control already has (such as the entries of a
    /// context menu), instead of replacing them, and keeps them in the views' order.
    /// </summary>
    public class MergingItemsControlRegionAdapter : RegionAdapterBase<ItemsControl>
    {
        public MergingItemsControlRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory)
        {
        }

        protected override void Adapt(IRegion region, ItemsControl regionTarget)
        {
            // The control's own items stay first; the views follow them.
            int ownItems = regionTarget.Items.Count;
            region.Views.CollectionChanged += (s, e) =>
            {
                while (regionTarget.Items.Count > ownItems)
                {
                    regionTarget.Items.RemoveAt(ownItems);
                }

                foreach (var view in region.Views)
                {
                    regionTarget.Items.Add(view);
                }
            };
            foreach (var view in region.Views.ToList())
            {
                regionTarget.Items.Add(view);
            }
        }

        protected override IRegion CreateRegion()
        {
            return new AllActiveRegion();
        }
    }
}
