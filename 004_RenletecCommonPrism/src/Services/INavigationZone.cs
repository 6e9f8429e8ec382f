/*
 * Describes a navigation zone: its ID, display name and sort order, its regions indexed by ID,
 * registration, and show and hide.
 */
namespace Renletec.Common.Prism.Services
{
    using global::Prism.Commands;
    using global::Prism.Regions;
    using System.Collections.Generic;

    public interface INavigationZone
    {
        string ZoneID { get;  }

        string DisplayName { get; set; }

        bool IsRegistered { get; }

        int SortOrder { get; set; }

        INavigationRegion this[string regionID] { get; }

        IEnumerable<INavigationRegion> Regions { get; }

        void RegisterZone(string dispayName, int displayOrder);

        /// <summary>
        /// Supplies the Prism region manager, the region to navigate in, and a command that takes a
        /// string argument.
        /// </summary>
        void InitializeNavigation(IRegionManager regionManager, IRegion navigationRegion, DelegateCommand<string> navigationCommand);

        bool RequestNavigate(string zoneID);

        void ShowZone();

        void HideZone();
    }
}
