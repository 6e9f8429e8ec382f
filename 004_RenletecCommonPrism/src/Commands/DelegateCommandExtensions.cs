namespace Renletec.Common.Prism.Commands
{
    using global::Prism.Commands;
    using System.Threading;

    public static class DelegateCommandExtensions
    {
        /// <summary>
        /// Posts the refresh to the given context, usually the UI thread's; without one it runs
        /// here.
        /// </summary>
        public static void RaiseCanExecuteChangedAsync(this DelegateCommandBase command, SynchronizationContext syncContext)
        {
            if (syncContext != null)
            {
                syncContext.Post(_ => command.RaiseCanExecuteChanged(), null);
            }
            else
            {
                command.RaiseCanExecuteChanged();
            }
        }
    }
}
