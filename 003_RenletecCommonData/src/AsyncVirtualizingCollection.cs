/*
 * Loads pages on a thread-pool thread and applies each result on the synchronization context
 * captured when the collection was built. LoadPage sets IsLoading, caches null for the page and
 * queues ExecuteLoadPage, which fetches the range from the items provider. The completion then
 * caches the real page, clears IsLoading and raises a reset. It runs through Send on the captured
 * context, or directly on the pool thread when no context was captured. A page request made while
 * IsLoading is set is dropped, not queued.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.Threading;

namespace Renletec.Common.Data
{
    public class AsyncVirtualizingCollection<T> : VirtualizingCollection<T>
    {
        private readonly SynchronizationContext m_syncContext;

        public AsyncVirtualizingCollection(IItemsProvider<T> itemsProvider) : base(itemsProvider)
        {
            // Current belongs to the constructing thread; building the collection on a thread with
            // no context leaves this null, so completions run on the pool thread.
            m_syncContext = SynchronizationContext.Current;
        }

        public AsyncVirtualizingCollection(IItemsProvider<T> itemsProvider, int pageSize) : base(itemsProvider, pageSize)
        {
            m_syncContext = SynchronizationContext.Current;
        }

        public SynchronizationContext SynchronizationContext { get { return m_syncContext; } }

        protected override void LoadPage(int pageIndex)
        {
            // A second page requested during a load returns here without loading, so that page is
            // fetched only when a later access asks for it again.
            if (IsLoading) return;
            IsLoading = true;
            // Execute the page load in a different thread
            CachePage(null, pageIndex);
            ThreadPool.QueueUserWorkItem(new WaitCallback(ExecuteLoadPage), pageIndex);
        }

        private void ExecuteLoadPage(object args)
        {
            int pageIndex = (int)args;
            // The page index maps to a start offset; with PageSize 100, page 3 fetches items 300
            // to 399.
            IList<T> list = ItemsProvider.FetchRange(pageIndex * PageSize, PageSize);

            if (SynchronizationContext != null)
            {
                // Send blocks this pool thread until the completion has run on the context's
                // thread, so the cache is updated only there.
                SynchronizationContext.Send(new SendOrPostCallback(ExecuteLoadPageComplete), new object[] { pageIndex, list });
            }
            else
            {
                InternalExecuteLoadPageComplete(list, pageIndex);
            }

        }

        private void ExecuteLoadPageComplete(object args)
        {
            // The array order (index first, then list) matches the object array built in
            // ExecuteLoadPage.
            int pageIndex = (int)((Object[])args)[0];
            IList<T> list = (IList<T>)((Object[])args)[1];
            InternalExecuteLoadPageComplete(list, pageIndex);
        }

        private void InternalExecuteLoadPageComplete(IList<T> page, int pageIndex)
        {
            CachePage(page, pageIndex);
            IsLoading = false;
            OnCollectionChanged(kResetCollectionArgs);
        }
    }
}
