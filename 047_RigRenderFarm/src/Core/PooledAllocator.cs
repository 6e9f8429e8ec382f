/*
 * Keeps a reusable pool of disposable objects of one type. Allocate hands out a freed object or
 * builds a new one, Free returns an object for reuse, and Dispose disposes every object the pool
 * ever created.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Rig.RenderFarm.Core
{
    class PooledAllocator<T> : IDisposable where T : IDisposable, new()
    {
        private readonly Stack<T> m_free = new Stack<T>(8);
        /// <summary>
        /// Holds every object created by Allocate, whether in use or free. Free checks membership
        /// here and Dispose disposes from here.
        /// </summary>
        private readonly List<T> m_allocated = new List<T>(8);

        public PooledAllocator()
        {

        }

        public T Allocate()
        {
            T obj;
            if (m_free.Count == 0)
            {
                obj = new T();
                m_allocated.Add(obj);
            }
            else
            {
                obj = m_free.Pop();
            }
            return obj;
        }

        public void Free(T obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(nameof(obj));
            }
            // Matches by reference, so an equal but distinct object is rejected.
            if (m_allocated.Find(i => { return (object)i == (object)obj; }) == null)
            {
                throw new ArgumentException("Object not in pool");
            }
            m_free.Push(obj);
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
