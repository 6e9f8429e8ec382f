using System;

namespace Renletec.Common.Prism.Interactivity
{
    /// <summary>
    /// A request from a view model to its view: the view's triggers run their actions with the
    /// data (see <see cref="InvokeRequestAction{T}"/>).
    /// </summary>
    public class InteractionRequest
    {
        public event EventHandler<InteractionRequestEventArgs> Raised;

        public void ExecuteRequest(object data)
        {
            Raised?.Invoke(this, new InteractionRequestEventArgs(data));
        }
    }
}
