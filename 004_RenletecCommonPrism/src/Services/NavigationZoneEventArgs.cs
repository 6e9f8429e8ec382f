namespace Renletec.Common.Prism.Services;

using System;
using global::Prism.Events;

/// <summary>
/// Payload of NavigationZoneEvent: the zone and whether it is being hidden or shown.
/// </summary>
public class NavigationZoneEventArgs : EventArgs
{
    /// <summary>
    /// Initializes a new instance of the < see cref="NavigationZoneEventArgs" /> class.
    /// </summary>
    /// <param name="zone">The zone.</param>
    /// <param name="isHiding">if set to <c>true</c> [is hiding].</param>
    public NavigationZoneEventArgs(INavigationZone zone, bool isHiding)
    {
        Zone = zone;
        IsHiding = isHiding;
    }

    /// <summary>
    /// Zone being activated or deactivated
    /// </summary>
    /// <value>The zone.</value>
    public INavigationZone Zone { get; private set; }

    /// <summary>
    /// True if action is hiding.
    /// </summary>
    /// <value><c>true</c> if this instance is hiding; otherwise, <c>false</c>.</value>
    public bool IsHiding { get; private set; }
}
