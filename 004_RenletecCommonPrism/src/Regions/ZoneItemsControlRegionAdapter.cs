/*
 * Adapts items controls like Prism's ItemsControlRegionAdapter, but creates a ZoneRegion instead
 * of the default region, so the control's views are managed by ZoneRegion.
 */
using Prism.Regions;

namespace Renletec.Common.Prism.Regions
{
    public class ZoneItemsControlRegionAdapter : global::Prism.Regions.ItemsControlRegionAdapter
    {
        #region Ctor

        public ZoneItemsControlRegionAdapter(
            IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory)
        {
        }

        #endregion

        #region Overrides

        protected override IRegion CreateRegion()
        {
            return new ZoneRegion();
        }

        #endregion
    }
}
