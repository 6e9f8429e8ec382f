using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Prism.Commands;
using Prism.Regions;

namespace Renletec.Common.Prism.Services;

/// <summary>
/// Represents a basic navigation zone
/// </summary>
public abstract class NavigationZone : INavigationZone, IEquatable<NavigationZone>, IComparable<NavigationZone>
{
    /// <summary>
    /// Regions are kept in add order; requests to leave, show and hide all walk them in this order,
    /// and the first veto stops the walk.
    /// </summary>
    private readonly List<NavigationRegion> m_regions = new();

    /// <summary>
    /// One cache shared by every region of this zone, handed to each in AddRegion and emptied at
    /// the start of each RequestNavigate.
    /// </summary>
    private readonly Hashtable m_confirmResultsCache = new();

    /// <summary>
    /// Position at creation, used by CompareTo to break ties between equal SortOrder values.
    /// </summary>
    private int m_originalOrder;

    /// <summary>
    /// Inits a new navigation zone instance
    /// </summary>
    public NavigationZone(string zoneID, int originalOrder, IZoneNavigationService navigationService)
    {
        ZoneID = zoneID;
        IsRegistered = false;
        NavigationService = navigationService;
        m_originalOrder = originalOrder;
    }

    /// <summary>
    /// Gets the zone ID
    /// </summary>
    public string ZoneID { get; private set; }

    /// <summary>
    /// Gets or sets a value indicating whether or not this navigation zone is registered
    /// </summary>
    public bool IsRegistered { get; protected set; }

    /// <summary>
    /// Gets or sets the navigation zone display name
    /// </summary>
    public string DisplayName { get; set; }

    /// <summary>
    /// Gets or sets the navigation display order, -1 when the sequential order is employed
    /// </summary>
    public int SortOrder { get; set; }

    /// <summary>
    /// Gets the specified navigation region
    /// </summary>
    public INavigationRegion this[string regionID] => m_regions.First(region => string.Compare(region.RegionID, regionID, StringComparison.Ordinal) == 0);

    /// <summary>
    /// Gets this zone navigation regions
    /// </summary>
    public IEnumerable<INavigationRegion> Regions => m_regions;

    /// <summary>
    /// Gets the ZoneNavigationService instance that owns this zone
    /// </summary>
    public IZoneNavigationService NavigationService { get; private set; }

    /// <summary>
    /// Registers this navigation zone
    /// </summary>
    public void RegisterZone(string dispayName, int displayOrder)
    {
        // Registration happens once; later calls keep the first display name and order.
        if (IsRegistered == false)
        {
            IsRegistered = true;
            DisplayName = dispayName;
            SortOrder = displayOrder;
        }
    }

    /// <summary>
    /// Initializes regions navigation
    /// </summary>
    public virtual void InitializeNavigation(IRegionManager regionManager, IRegion nevigationRegion,
        DelegateCommand<string> navigationCommand)
    {
        foreach (var region in m_regions)
        {
            // Regions with no matching Prism region are skipped and keep no Region reference.
            if (regionManager.Regions.ContainsRegionWithName(region.RegionID))
            {
                region.Region = regionManager.Regions[region.RegionID];
                region.InitializeNavigation();
            }
        }
    }

    /// <summary>
    /// Checks if navigation to a different zone can occur
    /// </summary>
    public virtual bool RequestNavigate(string zoneID)
    {
        // Clear confirm result cache
        m_confirmResultsCache.Clear();
        // Check all regions
        foreach (var region in m_regions)
        {
            // Only regions holding items are asked; an empty zone always allows leaving.
            if (region.HasItems == true)
            {
                if (region.RequestNavigate(zoneID) == false)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Shows this zone
    /// </summary>
    public void ShowZone()
    {
        OnZoneShowing();

        // Read once so every region in this pass gets the same context that the caller's scope has
        // set.
        var navContext = NavigationService.CurrentContext;
        foreach (var region in m_regions)
        {
            if (region.HasItems)
            {
                // Activation comes before the notification, so views are already active when told
                // they were navigated to.
                region.Activate();
                region.NotifyNavigatedToZone(ZoneID, navContext);
            }
        }

        OnZoneShown();
    }

    /// <summary>
    /// Hides this zone
    /// </summary>
    public void HideZone()
    {
        OnZoneHidding();

        var navContext = NavigationService.CurrentContext;
        foreach (var region in m_regions)
        {
            if (region.HasItems == true)
            {
                // Views are told before deactivation, while they are still active, which is the
                // reverse of ShowZone.
                region.NotifyNavigatingFromZone(ZoneID, navContext);
                region.Deactivate();
            }
        }

        OnZoneHidden();
    }

    /// <summary>
    /// Checks whether the specified navigation group has views or not. This method is used when computing the
    /// position of the zone views
    /// </summary>
    protected bool NavigationGroupHasViews(int groupID)
    {
        var regions = m_regions.Where(region => region.Group == groupID);
        foreach (var region in regions)
        {
            if (region.HasItems == true)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Adds a new navigation region
    /// </summary>
    protected void AddRegion(NavigationRegion region)
    {
        // The cache must be set before the region can be asked to navigate.
        region.ConfirmResultsCache = m_confirmResultsCache;
        m_regions.Add(region);
    }

    /// <summary>
    /// Adds a new navigation region
    /// </summary>
    protected void AddRegion(string prismRegion, int group)
    {
        AddRegion(new NavigationRegion(prismRegion, group, NavigationService));
    }

    /// <summary>
    /// Called before the zone is shown
    /// </summary>
    protected virtual void OnZoneShowing() { }

    /// <summary>
    /// Called after the zone has been shown
    /// </summary>
    protected virtual void OnZoneShown() { }

    /// <summary>
    /// Called before the zone is hidden
    /// </summary>
    protected virtual void OnZoneHidding() { }

    /// <summary>
    /// Called after the zone has been hidden
    /// </summary>
    protected virtual void OnZoneHidden() { }

    public bool Equals(NavigationZone other)
    {
        // Equality ignores case, while lookups by ID elsewhere are ordinal and case sensitive.
        return other != null && string.Compare(ZoneID, other.ZoneID, StringComparison.OrdinalIgnoreCase) == 0;
    }

    /// <summary>
    /// Orders by SortOrder, then by creation order, so zones with equal SortOrder keep their add
    /// order. For example, with SortOrder 0 and 0 and original order 2 and 5, the result is -1.
    /// </summary>
    public int CompareTo(NavigationZone other)
    {
        // If sort order is the same, we sort by the original add order
        if (this.SortOrder == other.SortOrder)
        {
            if (m_originalOrder == other.m_originalOrder)
            {
                return 0;
            }
            return (m_originalOrder <= other.m_originalOrder) ? -1 : 1;
        }
        return (this.SortOrder <= other.SortOrder) ? -1 : 1;
    }
}
