using System;
using Prism.Events;

namespace Rig.Interop.Prism
{
    /// <summary>
    /// Event args of a request on an interactive node of a view
    /// </summary>
    public class VNodeEventArgs : EventArgs
    {
        public VNodeEventArgs(Guid nodeUid, VNodeAttributes attributes, bool acquireCapture)
        {
            NodeUid = nodeUid;
            Attributes = attributes;
            AcquireCapture = acquireCapture;
        }

        public Guid NodeUid { get; private set; }

        public VNodeAttributes Attributes { get; private set; }

        public bool AcquireCapture { get; private set; }

        public bool ShiftModifier { get; set; }

        public bool ControlModifier { get; set; }
    }

    /// <summary>
    /// In UX a request on an interactive node has happened that is propagated
    /// </summary>
    public class UxVNodeEvent : PubSubEvent<VNodeEventArgs> { }
}
