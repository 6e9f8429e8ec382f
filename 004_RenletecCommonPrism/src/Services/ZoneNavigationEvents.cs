namespace Renletec.Common.Prism.Services;

using global::Prism.Events;

/// <summary>
/// Class for instantiating the group indexed RegionGroup event.
/// </summary>
public class NavigationRegionGroupEvent : PubSubEvent<NavigationRegionGroupEventArgs>
{
}

/// <summary>
/// Class for instantiating a zone activated or deactivated event.
/// </summary>
public class NavigationZoneEvent : PubSubEvent<NavigationZoneEventArgs>
{
}
