/*
 * Pools disposable objects of several types at once, with one free list per type and one list of
 * every live object. Allocate reuses the most recently freed object of the requested type.
 * Otherwise it first disposes one idle object from the longest free list and then creates a new
 * one. Free puts an object back on its type's list, which an earlier Allocate of that type must
 * have created.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rig.RenderFarm.Core
{
    class PooledMultiTypeAllocator : IDisposable
    {
        private readonly Dictionary<Type, LinkedList<IDisposable>> m_free = new Dictionary<Type, LinkedList<IDisposable>>(8);
        private readonly List<IDisposable> m_allocated = new List<IDisposable>();

        public PooledMultiTypeAllocator()
        {

        }

        ~PooledMultiTypeAllocator()
        {
            Dispose(false);
        }

        public T Allocate<T>()
            where T : class, IDisposable, new()
        {
            if (!m_free.TryGetValue(typeof(T), out var pool) || pool.Count == 0)
            {
                // For example, free lists of lengths 3 and 1 lose the oldest entry of the first
                // list, so idle objects are trimmed as new ones are made.
                RemoveExcessiveObject();
                var obj = new T();
                m_allocated.Add(obj);
                // Registers an empty list on first use of a type so that a later Free of that type
                // finds it.
                if (pool == null)
                {
                    pool = new LinkedList<IDisposable>();
                    m_free.Add(typeof(T), pool);
                }
                return obj;
            }
            else
            {
                var value = pool.Last.Value;
                pool.RemoveLast();
                return value as T;
            }
        }

        public void Free<T>(T obj)
            where T : class, IDisposable
        {
            if (obj == null)
            {
                throw new ArgumentNullException(nameof(obj));
            }
            if (m_allocated.Find(l => l == obj) == null)
            {
                throw new ArgumentException("Object not in pool");
            }
            m_free[typeof(T)].AddLast(obj);
        }

        private void RemoveExcessiveObject()
        {
            // Aggregate throws on an empty sequence, hence the early return.
            if (m_free.Values.Count == 0)
            {
                return;
            }
            var max = m_free.Values.Aggregate((l, r) => l.Count > r.Count ? l : r);
            if (max.Count != 0)
            {
                var obj = max.First.Value;
                max.RemoveFirst();
                m_allocated.Remove(obj);
                obj.Dispose();
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_free.Clear();
                foreach (var item in m_allocated)
                {
                    item.Dispose();
                }
                m_allocated.Clear();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
