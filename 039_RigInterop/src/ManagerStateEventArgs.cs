/*
 * Event data carrying a single flag that says whether the manager is available.
 */
using System;

namespace Rig.Interop
{
    public class ManagerStateEventArgs : EventArgs
    {
        public ManagerStateEventArgs(bool available)
        {
            ManagerAvalibale = available;
        }

        public bool ManagerAvalibale { get; private set; }
    }
}
