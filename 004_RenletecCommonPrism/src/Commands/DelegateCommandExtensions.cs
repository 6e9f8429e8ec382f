namespace Renletec.Common.Prism.Commands
{
    using global::Prism.Commands;
    using System.Threading;

    public static class DelegateCommandExtensions
    {
        /// <summary>
        /// Posts the command's CanExecuteChanged to the context (the UI thread's), for state changes
        /// reported on other threads.
        /// </summary>
        public static void RaiseCanExecuteChanged(this DelegateCommandBase command, SynchronizationContext context)
        {
            context.Post(_ => command.RaiseCanExecuteChanged(), null);
        }

        /// <summary>The name 025 calls the same refresh by.</summary>
        public static void RaiseCanExecuteChangedAsync(this DelegateCommandBase command, SynchronizationContext context)
            => command.RaiseCanExecuteChanged(context);
    }
}
