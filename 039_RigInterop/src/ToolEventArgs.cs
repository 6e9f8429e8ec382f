using System;

namespace Rig.Interop
{
    /// <summary>
    /// Carries the id of the native tool whose cycle ended.
    /// </summary>
    public class ToolEventArgs : EventArgs
    {
        public ToolEventArgs(int toolId)
        {
            ToolId = toolId;
        }

        public int ToolId { get; private set; }
    }
}
