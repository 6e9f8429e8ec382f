/*
 * Presents a provider's items as a read-only IList without fetching them all. The count is asked
 * for once and cached. Reading an index maps it to a page, loads that whole page through LoadPage
 * and caches it with a touch time, and every read first drops pages idle longer than the
 * time-to-live. Because LoadPage is virtual and CachePage and OnCollectionChanged are protected, a
 * subclass can cache null while it fetches and fill the page in later. Every changing member
 * throws NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Renletec.Common.Data
{
    /// <summary>
    /// A read-only list whose items are fetched from an items provider a page at a time when they
    /// are first read. A page not read for longer than the page time-to-live is dropped and
    /// fetched again when needed.
    /// </summary>
    public class VirtualizingCollection<T> : IList<T>, IList, INotifyCollectionChanged, IItemsProviderCollection, IDisposable
    {
        protected static readonly NotifyCollectionChangedEventArgs kResetCollectionArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);

        private readonly TimeSpan m_pageTTL;
        private readonly Dictionary<int, IList<T>> m_pages = new Dictionary<int, IList<T>>();
        /// <summary>
        /// The last read time of each cached page, keyed like m_pages; CleanUpPages compares each
        /// age with m_pageTTL.
        /// </summary>
        private readonly Dictionary<int, DateTime> m_pageTouchTimes = new Dictionary<int, DateTime>();
        /// <summary>
        /// -1 means the count has not been fetched yet; any value from zero up is the cached count.
        /// </summary>
        private int m_count = -1;

        /// <summary>
        /// Defaults are 100 items per page and a page time-to-live of one minute.
        /// </summary>
        public VirtualizingCollection(IItemsProvider<T> itemsProvider) : this(itemsProvider, 100)
        {
        }

        public VirtualizingCollection(IItemsProvider<T> itemsProvider, int pageSize) : this(itemsProvider, pageSize, TimeSpan.FromMinutes(1))
        {
        }

        public VirtualizingCollection(IItemsProvider<T> itemsProvider, int pageSize, TimeSpan pageTTL)
        {
            ItemsProvider = itemsProvider;
            PageSize = pageSize;
            m_pageTTL = pageTTL;
        }

        public IItemsProvider<T> ItemsProvider { get; }

        public int PageSize { get; }

        public object CollectionProvider => ItemsProvider;

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Asked of the provider once, then kept until Refresh.
        /// </summary>
        public int Count
        {
            get
            {
                if (m_count < 0)
                    m_count = ItemsProvider.FetchCount();
                return m_count;
            }
        }

        /// <summary>
        /// An item whose page is still loading reads as the default value.
        /// </summary>
        public T this[int index]
        {
            get
            {
                // With a page size of 100, index 250 falls in page 2 at offset 50.
                var pageIndex = index / PageSize;
                // Expiry runs before the lookup, so a page past its time-to-live is fetched anew
                // rather than served.
                CleanUpPages();
                // A cached page, even a null one that is still loading, only has its time renewed;
                // a missing page is loaded.
                if (m_pages.ContainsKey(pageIndex))
                    m_pageTouchTimes[pageIndex] = DateTime.Now;
                else
                    LoadPage(pageIndex);

                var offset = index % PageSize;
                // An offset past the end of a short last page also gives the default: offset 60 in
                // a page holding 50 items is one example.
                return m_pages.TryGetValue(pageIndex, out var page) && page != null && offset < page.Count ? page[offset] : default(T);
            }
            set => throw new NotSupportedException();
        }

        /// <summary>
        /// Forgets the count and every page, so all is fetched again.
        /// </summary>
        public void Refresh()
        {
            m_count = -1;
            m_pages.Clear();
            m_pageTouchTimes.Clear();
            OnCollectionChanged(kResetCollectionArgs);
        }

        /// <summary>
        /// Answered by the provider directly, so no pages are loaded or touched.
        /// </summary>
        public bool Contains(T item) => ItemsProvider.Contains(item);

        public int IndexOf(T item) => ItemsProvider.IndexOf(item);

        public IEnumerator<T> GetEnumerator()
        {
            // Count is checked before every step and each item goes through the indexer, so
            // enumerating loads every page.
            for (var i = 0; i < Count; ++i)
                yield return this[i];
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            // Every item is read through the indexer; the array needs room for Count items from
            // arrayIndex.
            for (var i = 0; i < Count; ++i)
                array[arrayIndex + i] = this[i];
        }

        /// <summary>
        /// Only the page cache is cleared; the cached count stays.
        /// </summary>
        public void Dispose()
        {
            m_pages.Clear();
            m_pageTouchTimes.Clear();
        }

        protected bool IsLoading { get; set; }

        protected virtual void LoadPage(int pageIndex)
        {
            // Asks for one page's worth of items from the page's first index; page 3 with size 100
            // starts at 300.
            CachePage(ItemsProvider.FetchRange(pageIndex * PageSize, PageSize), pageIndex);
        }

        /// <summary>
        /// A null page marks a page whose items are still being fetched.
        /// </summary>
        protected void CachePage(IList<T> page, int pageIndex)
        {
            m_pages[pageIndex] = page;
            m_pageTouchTimes[pageIndex] = DateTime.Now;
        }

        protected void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }

        private void CleanUpPages()
        {
            // Expired keys are gathered first, because a dictionary can't be changed while it is
            // being enumerated.
            var expired = new List<int>();
            foreach (var touch in m_pageTouchTimes)
            {
                if (DateTime.Now - touch.Value > m_pageTTL)
                    expired.Add(touch.Key);
            }
            foreach (var pageIndex in expired)
            {
                m_pages.Remove(pageIndex);
                m_pageTouchTimes.Remove(pageIndex);
            }
        }

        #region Read-only list members
        public bool IsReadOnly => true;

        bool IList.IsFixedSize => true;

        bool ICollection.IsSynchronized => false;

        object ICollection.SyncRoot => this;

        object IList.this[int index]
        {
            get => this[index];
            set => throw new NotSupportedException();
        }

        /// <summary>
        /// Null, or a value of another type, is never contained, and the provider is not asked.
        /// </summary>
        bool IList.Contains(object value) => value is T item && Contains(item);

        int IList.IndexOf(object value) => value is T item ? IndexOf(item) : -1;

        void ICollection.CopyTo(Array array, int index)
        {
            for (var i = 0; i < Count; ++i)
                array.SetValue(this[i], index + i);
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        void ICollection<T>.Add(T item) => throw new NotSupportedException();

        int IList.Add(object value) => throw new NotSupportedException();

        void ICollection<T>.Clear() => throw new NotSupportedException();

        void IList.Clear() => throw new NotSupportedException();

        void IList<T>.Insert(int index, T item) => throw new NotSupportedException();

        void IList.Insert(int index, object value) => throw new NotSupportedException();

        bool ICollection<T>.Remove(T item) => throw new NotSupportedException();

        void IList.Remove(object value) => throw new NotSupportedException();

        void IList<T>.RemoveAt(int index) => throw new NotSupportedException();

        void IList.RemoveAt(int index) => throw new NotSupportedException();
        #endregion
    }
}
