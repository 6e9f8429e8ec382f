/*
 * Zone navigation for the shell window. One table pairs each of the shell's zone region names with
 * its navigation group. Both the region names handed to the base service and the regions of every
 * zone it creates come from that table, so every zone carries the same eleven regions in the
 * table's order.
 */
using System.Collections.Generic;
using System.Linq;
using Prism.Events;
using Prism.Regions;
using Renletec.Common.Prism.Services;
using Renletec.Infrastructure;
using Renletec.Infrastructure.Interactivity.Services;

namespace Renletec
{
    /// <summary>
    /// The zone navigation of the shell: every zone shows its views in the shell's zone regions,
    /// and the navigator region holds one button per registered zone.
    /// </summary>
    public sealed class ShellNavigation : RenletecZoneNavigationServiceImpl
    {
        /// <summary>The shell's zone regions, each with its navigation group.</summary>
        private static readonly KeyValuePair<string, int>[] kZoneRegions =
        {
            new KeyValuePair<string, int>(NavigationRegions.Workspace, NavigationRegionGroup.Workspace),
            new KeyValuePair<string, int>(NavigationRegions.WorkspaceInfobar, NavigationRegionGroup.Workspace),
            new KeyValuePair<string, int>(NavigationRegions.WorkspaceCommandbar, NavigationRegionGroup.Workspace),
            new KeyValuePair<string, int>(NavigationRegions.Tools, NavigationRegionGroup.Tools),
            new KeyValuePair<string, int>(NavigationRegions.ToolsInfobar, NavigationRegionGroup.Tools),
            new KeyValuePair<string, int>(NavigationRegions.ToolsCommandbar, NavigationRegionGroup.Tools),
            new KeyValuePair<string, int>(NavigationRegions.Extras, NavigationRegionGroup.Extras),
            new KeyValuePair<string, int>(NavigationRegions.ExtrasInfobar, NavigationRegionGroup.Extras),
            new KeyValuePair<string, int>(NavigationRegions.ExtrasCommandbar, NavigationRegionGroup.Extras),
            new KeyValuePair<string, int>(NavigationRegions.ExtrasPin, NavigationRegionGroup.Extras),
            new KeyValuePair<string, int>(NavigationRegions.Attachments, NavigationRegionGroup.Attachments),
        };

        /// <summary>
        /// App registers one instance under both IZoneNavigationService and ShellNavigation, so the
        /// shell and the modules share the same zones.
        /// </summary>
        public ShellNavigation(IEventAggregator eventAggregator, IRegionManager regionManager) : base(eventAggregator)
        {
            // The region manager is set on the base's property here because the base constructor
            // takes only the event aggregator.
            RegionManager = regionManager;
        }

        /// <summary>
        /// Only the names, in table order; the groups are used when each zone adds its regions.
        /// </summary>
        protected override IEnumerable<string> GetZoneRegionNames() => kZoneRegions.Select(r => r.Key);

        protected override INavigationZone CreateNavigationZone(string zoneID, int originalOrder)
            => new Zone(zoneID, originalOrder, this, EventAggregator);

        /// <summary>A zone of the shell: it has all the shell's zone regions.</summary>
        private sealed class Zone : RenletecNavigationZoneImpl
        {
            public Zone(string zoneID, int originalOrder, IZoneNavigationService navigationService, IEventAggregator eventAggregator)
                : base(zoneID, originalOrder, navigationService, eventAggregator)
            {
                // Because zones and region names read the same array, adding a row to the table is
                // enough for every zone to get that region.
                foreach (var region in kZoneRegions)
                {
                    AddRegion(region.Key, region.Value);
                }
            }
        }
    }
}
