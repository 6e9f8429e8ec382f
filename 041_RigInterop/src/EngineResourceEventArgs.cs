/*
 * Carries a resource name and its ResourceState to ResourceLoad subscribers. Both are set in the
 * constructor and are read-only to callers.
 */
using System;
using Rig.Interop.Com;

namespace Rig.Interop
{
    public class EngineResourceEventArgs : EventArgs
    {
        public EngineResourceEventArgs(string resourceName, ResourceState state)
        {
            this.ResourceName = resourceName;
            this.State = state;
        }

        public string ResourceName { get; private set; }
        public ResourceState State { get; private set; }
    }
}
