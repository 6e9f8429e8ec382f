using System.Windows;
using Microsoft.Xaml.Behaviors;

namespace Renletec.Common.Prism.Interactivity
{
    /// <summary>
    /// An action run by an interaction request's trigger: it receives the request's data.
    /// </summary>
    public abstract class InvokeRequestAction<T> : TriggerAction<T> where T : DependencyObject
    {
        protected override void Invoke(object parameter)
        {
            if (parameter is InteractionRequestEventArgs e)
            {
                ExecuteRequest(e.Data);
            }
        }

        protected abstract void ExecuteRequest(object data);
    }
}
