/*
 * Acts as the central zone registry and navigator: it looks zones up by ID and exposes the active
 * zone, Prism's root region manager, named scoped region managers and the current navigation
 * context.
 */
namespace Renletec.Common.Prism.Services
{
    using global::Prism.Regions;
    using System.Collections.Generic;

    public interface IZoneNavigationService
    {
        IEnumerable<INavigationZone> Zones { get; }

        INavigationZone this[string zoneID] { get; }

        INavigationZone ActiveZone { get; }

        IRegionManager RegionManager { get; }

        IEnumerable<string> ScopedRegionManagerNames { get; }

        IZoneNavigationContext CurrentContext { get; }

        IRegionManager GetScopedRegionManager(string name);

        INavigationZone RegisterZone(string zoneID, string displayName);

        /// <summary>
        /// This overload also sets the display order that the other overload leaves out.
        /// </summary>
        INavigationZone RegisterZone(string zoneID, string displayName, int displayOrder);

        void RequestNavigate(string zoneID);

        bool ContainsZone(string zoneID);
   }
}
