/*
 * Routed event arguments for a virtual node request: the node Guid, attributes and capture flag
 * are fixed at construction, while the shift and control modifier flags are set afterwards.
 */
using System;
using System.Windows;

using Rig.Interop;


namespace Renletec.Module.Viewer.Utility
{
    public class VNodeRequestEventArgs : RoutedEventArgs
    {
        #region Constructors...

        /// <summary>
        /// Calls the base constructor without a source object, unlike the reflective request
        /// arguments.
        /// </summary>
        public VNodeRequestEventArgs(RoutedEvent routedEvent, Guid uidNode, VNodeAttributes attributes, bool acquireCapture) : base(routedEvent)
        {
            NodeUid = uidNode;
            Attributes = attributes;
            AcquireCapture = acquireCapture;
        }

        #endregion
        #region Auto properties...

        public Guid NodeUid
        {
            get;
            private set;
        }

        public VNodeAttributes Attributes
        {
            get;
            private set;
        }

        public bool AcquireCapture
        {
            get;
            private set;
        }

        /// <summary>
        /// Writable so the raiser can fill in modifiers after construction; ViewerViewModel copies
        /// both into the VNodeEventArgs it publishes.
        /// </summary>
        public bool ShiftModifier
        {
            get;
            set;
        }

        public bool ControlModifier
        {
            get;
            set;
        }
        #endregion
    }
}
