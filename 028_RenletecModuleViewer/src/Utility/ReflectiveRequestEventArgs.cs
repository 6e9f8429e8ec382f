using System.Windows;

namespace Renletec.Module.Viewer.Utility
{
    /// <summary>
    /// Event arguments for a camera position request
    /// </summary>
    public class ReflectivePositionRequestEventArgs : RoutedEventArgs
    {
        public ReflectivePositionRequestEventArgs(RoutedEvent routedEvent, Vector delta, object source)
            : base(routedEvent, source)
        {
            this.Delta = delta;
        }
        public Vector Delta { get; private set; }
    }

    /// <summary>
    /// Event arguments for a zoom request
    /// </summary>
    public class ReflectiveZoomRequestEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Only the sign of Delta is used by the zoom handler.
        /// </summary>
        public ReflectiveZoomRequestEventArgs(RoutedEvent routedEvent, int delta, object source)
            : base(routedEvent, source)
        {
            this.Delta = delta;
        }
        public int Delta { get; private set; }
    }
}
