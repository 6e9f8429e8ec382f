using System;

namespace Renletec.Common.Prism.Services;

/// <summary>
/// ZoneInitialized event data class
/// </summary>
public class ZoneInitializationEventArgs : EventArgs
{
    /// <summary>
    /// Inits a new ZoneInitializationEventArgs instance
    /// </summary>
    public ZoneInitializationEventArgs(INavigationZone zone)
    {
        // The zone after its regions and views are set up, raised on the UI thread.
        Zone = zone;
    }

    /// <summary>
    /// Gets the zone being initialized
    /// </summary>
    public INavigationZone Zone { get; private set; }
}
