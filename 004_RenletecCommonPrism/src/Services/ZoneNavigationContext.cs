using System;
using System.Collections.Generic;

namespace Renletec.Common.Prism.Services;

/// <summary>
/// Zone navigation context, used by the ActiveAwareEx region behavior
/// </summary>
internal class ZoneNavigationContext : IZoneNavigationContext
{
    /// <summary>
    /// Each target is notified at most once per navigation, even when it appears in several regions
    /// or as both view and view model.
    /// </summary>
    private readonly HashSet<IZoneNavigationAware> m_navigationCache = [];

    /// <summary>
    /// A null set means nothing is excluded.
    /// </summary>
    private readonly HashSet<object> m_exclusions;

    /// <summary>
    /// Initializes a new instance of the <see cref="ZoneNavigationContext"/> class.
    /// </summary>
    public ZoneNavigationContext() : this(null) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="ZoneNavigationContext"/> class.
    /// </summary>
    public ZoneNavigationContext(HashSet<object> exclusions)
    {
        m_exclusions = exclusions;
    }

    /// <summary>
    /// Sends target a message that it has been navigated to on a zone
    /// </summary>
    public void NotifyNavigatedToZone(IZoneNavigationAware target, string zoneID)
    {
        // The same cache serves both directions, so one context only notifies a target once in
        // either direction.
        if (target != null
            && !m_navigationCache.Contains(target))
        {
            m_navigationCache.Add(target);
            target.OnNavigatedToZone(zoneID);
        }
    }

    /// <summary>
    /// Sends target a message that it will be navigated from a zone
    /// </summary>
    public void NotifyNavigatingFromZone(IZoneNavigationAware target, string zoneID)
    {
        if (target != null
            && !m_navigationCache.Contains(target))
        {
            m_navigationCache.Add(target);
            target.OnNavigatingFromZone(zoneID);
        }
    }

    /// <summary>
    /// Tells whether target is excluded from an ongoing navigation request
    /// </summary>
    public bool IsExcluded(object target)
    {
        if (target == null
            || m_exclusions == null)
        {
            return false;
        }
        return m_exclusions.Contains(target);
    }

    /// <summary>
    /// Called by NavigationContextScope before the context becomes current.
    /// </summary>
    public void BeginNavigation()
    {
        m_navigationCache.Clear();
    }
}

/// <summary>
/// Zone navigation context which doesn't do anything, null-object
/// </summary>
internal class ZoneNavigationContextStub : IZoneNavigationContext
{
    /// <summary>
    /// Nothing is excluded from ongoing navigation request
    /// </summary>
    public bool IsExcluded(object target)
    {
        return false;
    }

    /// <summary>
    /// Completes navigation immediately
    /// </summary>
    public void NotifyNavigatedToZone(IZoneNavigationAware target, string zoneID)
    {
        // With no cache, a target in several regions is notified once per region.
        if (target != null)
        {
            target.OnNavigatedToZone(zoneID);
        }
    }

    /// <summary>
    /// Completes navigation immediately
    /// </summary>
    public void NotifyNavigatingFromZone(IZoneNavigationAware target, string zoneID)
    {
        if (target != null)
        {
            target.OnNavigatingFromZone(zoneID);
        }
    }
}
