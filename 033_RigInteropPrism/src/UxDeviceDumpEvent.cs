using Prism.Events;

namespace Rig.Interop.Prism
{
    /// <summary>
    /// In UX a <see cref="Rig.Events.DeviceDump"/> has happened that is propagated
    /// </summary>
    public class UxDeviceDumpEvent : PubSubEvent<DeviceDumpEventArgs> { }
}
