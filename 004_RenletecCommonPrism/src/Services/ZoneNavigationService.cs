using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using Prism.Commands;
using Prism.Ioc;
using Prism.Regions;

namespace Renletec.Common.Prism.Services;

/// <summary>
/// Class that handles navigation between Prism regions. This class can be subclassed to define a complex navigation
/// process
/// </summary>
public abstract partial class ZoneNavigationService : IZoneNavigationService
{
    private readonly DelegateCommand<string> m_navigationCommand;

    /// <summary>
    /// One scoped manager per name, created on first request and kept for the service's lifetime.
    /// </summary>
    private readonly Dictionary<string, IRegionManager> m_scopedRegionManagers = [];

    private readonly List<INavigationZone> m_zones = [];

    private readonly ZoneNavigationContextStub m_ctxStub = new();

    private INavigationZone m_activeZone;

    private bool m_isNavigating;

    /// <summary>
    /// Inits a new ZoneNavigationService instance
    /// </summary>
    public ZoneNavigationService()
    {
        m_navigationCommand = new DelegateCommand<string>(RequestNavigate, RequestNavigateCanExecute);

        // Captured at construction, so the service must be built on the UI thread;
        // InitializeNavigation throws otherwise.
        SyncContext = SynchronizationContext.Current;
        // Outside any navigation scope, notifications go straight through and nothing is excluded.
        CurrentContext = m_ctxStub;
    }

    /// <summary>
    /// Raised once a zone has been initialized
    /// </summary>
    public event EventHandler<ZoneInitializationEventArgs> ZoneInitialized;

    /// <summary>
    /// Gets the zones being handled by this navigation service
    /// </summary>
    public IEnumerable<INavigationZone> Zones => m_zones;

    /// <summary>
    /// Gets the specified zone
    /// </summary>
    public INavigationZone this[string zoneID]
    {
        get
        {
            var zone = FindZone(zoneID);
            if (zone == null)
            {
                // Reading an unknown ID creates an unregistered zone; RequestNavigate ignores it
                // until RegisterZone is called.
                zone = CreateNavigationZone(zoneID, m_zones.Count);
                m_zones.Add(zone);
            }
            return zone;
        }
    }

    /// <summary>
    /// Gets the UI thread synchronization context
    /// </summary>
    public SynchronizationContext SyncContext { get; private set; }

    /// <summary>
    /// Gets the current active zone
    /// </summary>
    public INavigationZone ActiveZone => m_activeZone;

    /// <summary>
    /// Gets or sets the Prism region manager used to handle this navigation
    /// </summary>
    public IRegionManager RegionManager { get; set; }

    /// <summary>
    /// Scoped region manager names
    /// </summary>
    public IEnumerable<string> ScopedRegionManagerNames => m_scopedRegionManagers.Keys;

    /// <summary>
    /// Gets the current user navigation context
    /// </summary>
    public IZoneNavigationContext CurrentContext { get; internal set; }

    /// <summary>
    /// Gets the specified scoped region manager
    /// </summary>
    public IRegionManager GetScopedRegionManager(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            // Also thrown for an empty name, not just null.
            throw new ArgumentNullException(nameof(name));
        }
        if (RegionManager == null)
        {
            throw new InvalidOperationException("RegionManager property cannot be null");
        }
        if (!m_scopedRegionManagers.TryGetValue(name, out var regman))
        {
            regman = RegionManager.CreateRegionManager();
            ConfigureScopedRegionManager(regman);
            m_scopedRegionManagers.Add(name, regman);
        }
        return regman;
    }

    /// <summary>
    /// Creates and registers a new zone 
    /// </summary>
    public INavigationZone RegisterZone(string zoneID, string displayName)
    {
        return RegisterZone(zoneID, displayName, 0);
    }

    /// <summary>
    /// Creates and registers a new zone 
    /// </summary>
    public INavigationZone RegisterZone(string zoneID, string displayName, int displayOrder)
    {
        var zone = FindZone(zoneID);
        if (zone == null)
        {
            zone = CreateNavigationZone(zoneID, m_zones.Count);
            m_zones.Add(zone);
        }
        if (zone.IsRegistered == false)
        {
            zone.RegisterZone(displayName, displayOrder);
        }
        return zone;
    }

    /// <summary>
    /// Initializes the zones navigation in the specified region.
    /// </summary>
    /// <param name="navigationRegion">Navigation region</param>
    public virtual void InitializeNavigation(string navigationRegion)
    {
        if (SyncContext == null)
        {
            throw new InvalidOperationException("Sync context shouldn't be null");
        }

        // List.Sort is unstable, and this comparison ignores original order, so zones with equal
        // SortOrder may swap places.
        m_zones.Sort((x, y) => x.SortOrder != y.SortOrder ? (x.SortOrder > y.SortOrder ? 1 : -1) : 0);

        // A missing navigation region is passed on as null instead of failing.
        var prismRegion = RegionManager.Regions.ContainsRegionWithName(navigationRegion)
            ? RegionManager.Regions[navigationRegion]
            : null;
        var editableRegions = RegionManager.Regions.OfType<IEditableObject>().ToArray();

        // Every posted step runs later on the UI thread in posting order: begin edit, then each
        // zone, then end edit.
        SyncContext.Post(_ => {
            foreach (var region in editableRegions) region.BeginEdit();
        }, null);

        // "Upon commiting changes" we initialize all zones
        foreach (var zone in m_zones.Where(z => z.IsRegistered == true))
        {
            // The zone is passed as state so each posted step gets its own zone.
            SyncContext.Post(o =>
            {
                var navigationZone = (INavigationZone)o;

                // Initialize zone navigation
                navigationZone.InitializeNavigation(RegionManager, prismRegion, m_navigationCommand);

                // Initialize regions's UI
                foreach (var region in navigationZone.Regions.Where(r => r.Views.Any()))
                {
                    var prismRegionLocal = RegionManager.Regions[region.RegionID];
                    foreach (var view in region.Views)
                    {
                        // Views already in the region under this name are not created again, so
                        // running this twice adds no duplicates.
                        if (prismRegionLocal.GetView(view.ViewInstanceName) == null)
                        {
                            var vi = ContainerLocator.Container.Resolve<object>(view.ViewTypeName);
                            prismRegionLocal.Add(vi, view.ViewInstanceName);
                        }
                    }
                }

                // Notify other modules about zone initialization
                ZoneInitialized?.Invoke(this, new ZoneInitializationEventArgs(navigationZone));
            }, zone);
        }

        SyncContext.Post(_ => {
            foreach (var region in editableRegions) region.EndEdit();
        }, null);
    }

    /// <summary>
    /// Stops navigation on the active zone, if any
    /// </summary>
    public void ShutdownNavigation()
    {
        if (m_activeZone != null)
        {
            // A fresh context with no exclusions, so every active view is deactivated.
            using (new NavigationContextScope(this, new ZoneNavigationContext()))
            {
                m_activeZone.HideZone();
            }
            m_activeZone = null;
        }
    }

    /// <summary>
    /// Requests navigation to the specified zone
    /// </summary>
    public void RequestNavigate(string zoneID)
    {
        // We must be correctly initialized first
        if (RegionManager == null)
        {
            return;
        }
        // First of all, let's find the zone the user is trying to navigate to        
        var zone = FindZone(zoneID);

        // Inexisting zone?
        if (zone == null || zone.IsRegistered == false)
        {
            return;
        }

        HashSet<object> exclusion = null;

        // Is there an ongoing navigation process being performed?
        if (m_activeZone != null)
        {
            // Let's first make sure we don't try to navigate to the same zone we are already on
            if (m_activeZone.Equals(zone))
            {
                return;
            }
            // Allow the current navigation zone to check what to do and whether or not this
            // navigation zone should be used
            if (m_activeZone.RequestNavigate(zoneID) == false)
            {
                // If we can't navigate, let's don't proceed
                return;
            }
            // The veto check can run code that shuts navigation down; if that happens, the request
            // is dropped.
            if (m_activeZone == null)
            {
                // Zone has been closed already, the requested navigation is not performed
                return;
            }
            // Let's get all active UI elements and their viewmodels. We do this to prevent their
            // deactivation
            exclusion = new HashSet<object>(AppendViewModels(GetZoneActiveViews(m_activeZone)));
            exclusion.IntersectWith(AppendViewModels(GetZoneViews(zone)));
            // Post zone hiding process to UI thread
            SyncContext.Post(z => {
                using (new NavigationContextScope(this, new ZoneNavigationContext(exclusion)))
                {
                    ((INavigationZone)z).HideZone();
                }
            }, m_activeZone);
        }

        // Disables the command until the posted show finishes; the finally block re-enables it
        // even if showing throws.
        m_isNavigating = true;
        m_navigationCommand.RaiseCanExecuteChanged();

        // Assign the new navigation zone
        m_activeZone = zone;

        // Dispatch the navigation to the UI thread
        SyncContext.Post(z => {
            try
            {
                using (new NavigationContextScope(this, new ZoneNavigationContext(exclusion)))
                {
                    ((INavigationZone)z).ShowZone();
                }
            }
            finally
            {
                m_isNavigating = false;
                m_navigationCommand.RaiseCanExecuteChanged();
            }
        }, zone);
    }

    /// <summary>
    /// Checks whether or not the specified zone is registered
    /// </summary>
    public bool ContainsZone(string zoneID)
    {
        return FindZone(zoneID) != null;
    }

    /// <summary>
    /// Finds a zone by ID
    /// </summary>
    private INavigationZone FindZone(string zoneID)
    {
        // Ordinal and case sensitive, unlike NavigationZone.Equals.
        return m_zones.FirstOrDefault(z => string.Compare(z.ZoneID, zoneID, StringComparison.Ordinal) == 0);
    }

    /// <summary>
    /// Method that decides when the navigation is allowed
    /// </summary>
    private bool RequestNavigateCanExecute(string arg)
    {
        return !m_isNavigating;
    }

    /// <summary>
    /// When overriden, allows the user to create a new zone.
    /// </summary>
    protected abstract INavigationZone CreateNavigationZone(string zoneID, int originalOrder);

    /// <summary>
    /// Called for each newly created scoped region manager, allow customization
    /// </summary>
    protected virtual void ConfigureScopedRegionManager(IRegionManager manager)
    {
    }
}
