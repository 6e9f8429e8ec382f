using System.Threading.Tasks;

namespace Renletec.Common.Utility
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Lets a task run on without being awaited; its exception is observed and dropped.
        /// </summary>
        public static void Forget(this Task task)
            => task.ContinueWith(t => t.Exception, TaskContinuationOptions.OnlyOnFaulted);
    }
}
