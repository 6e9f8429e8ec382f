using System;

namespace Renletec.Common.UAC.Client {
    /// <summary>
    /// Call an action in the UAC server
    /// </summary>
    public sealed class ActionServerLink : ServerLink {
        /// <summary>
        /// Call the action/function in the UAC server
        /// </summary>
        /// <param name="action"></param>
        public void Execute(Action action) {
            if (action == null) {
                throw new ArgumentNullException("action ");
            }
            // Send waits for the server's reply and rethrows any error it carries, so the action
            // only runs after a successful reply.
            Server.Send(new DataPackage(UacOperations.Action));
            action();
        }
    }
}
