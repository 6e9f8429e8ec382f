namespace Renletec.Common.Prism.Services;

using System;
using global::Prism.Events;

/// <summary>
/// Payload of NavigationRegionGroupEvent: a region group number and the action applied to that
/// group.
/// </summary>
public class NavigationRegionGroupEventArgs : EventArgs
{
    /// <summary>
    /// Initializes a new instance of the < see cref="NavigationRegionGroupEventArgs" /> class.
    /// </summary>
    /// <param name="group">The group.</param>
    public NavigationRegionGroupEventArgs(int group, NavigationRegionGroupAction action)
    {
        RegionGroup = group;
        Action = action;
    }

    /// <summary>
    /// Group number of the Prism regions involved in events triggering dispatching.
    /// </summary>
    /// <value>The group.</value>
    public int RegionGroup { get; private set; }

    /// <summary>
    /// Gets the region group action.
    /// </summary>
    /// <value>The group action.</value>
    public NavigationRegionGroupAction Action { get; private set; }
}
