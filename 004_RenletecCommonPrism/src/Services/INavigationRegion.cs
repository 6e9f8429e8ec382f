/*
 * A region within a zone, identified by RegionID, that holds views registered one at a time and
 * looks them up by view type name.
 */
namespace Renletec.Common.Prism.Services
{
    using System.Collections.Generic;

    public interface INavigationRegion
    {
        string RegionID { get; }

        IEnumerable<NavigationRegionView> Views { get; }

        NavigationRegionView this[string viewTypeName] { get; }

        void RegisterView(NavigationRegionView regionView);
    }
}
