/*
 * Read-only list base whose items are built by the subclass on first access and cached per index,
 * so repeated reads of one index return the same object. The collection owns those items and
 * disposes them when it is itself disposed.
 */
using System;
using System.Collections;
using System.Collections.Generic;


namespace Rig.Interop.Core
{
    public abstract class ObjectReadonlyCollection<T> : ComObject, IReadOnlyList<T>
        where T : IDisposable 
    {
        public abstract int Count { get; }


        public T this[int index]
        {
            get
            {
                // The index is not range-checked here; any bounds handling is left to
                // CreateItemForIndex.
                if (!m_items.TryGetValue(index, out var item))
                {
                    item = CreateItemForIndex(index);
                    m_items.Add(index, item);
                }
                return item;
            }
        }


        public IEnumerator<T> GetEnumerator()
        {
            return new ReadonlyListEnumerator<T>(this);
        }


        IEnumerator IEnumerable.GetEnumerator()
        {
            return new ReadonlyListEnumerator<T>(this);
        }


        protected abstract T CreateItemForIndex(int index);


        protected override void Dispose(bool disposing)
        {
            // Cached items are disposed once, before the base release, and the cache is cleared
            // afterwards.
            if (!Disposed)
            {
                foreach (var item in m_items.Values)
                {
                    item.Dispose();
                }
                m_items.Clear();
            }
            base.Dispose(disposing);
        }


        protected ObjectReadonlyCollection()
        {
        }


        private readonly Dictionary<int, T> m_items = new Dictionary<int, T>();
    }
}
