/*
 * Declares three event-handler delegate types; each takes a sender and its own request event-args
 * type.
 */
using System.Windows;

namespace Renletec.Module.Viewer.Utility
{
    public delegate void ReflectivePositionRequestEventHandler(object sender, ReflectivePositionRequestEventArgs e);
    public delegate void ReflectiveZoomRequestEventHandler(object sender, ReflectiveZoomRequestEventArgs e);
    public delegate void VNodeRequestEventHandler(object sender, VNodeRequestEventArgs e);
}
