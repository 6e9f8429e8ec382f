using Rig.Interop.Com;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rig.Interop
{
    /// <summary>
    /// COM iterator to support a .NET enumerable to be acessible in a COM transitional way.
    /// </summary>
    public sealed class ObjectListAdaptor : Rig.Interop.Com.IObjectIterator
    {
        private IEnumerable<RigObject> m_source;
        private IEnumerator<RigObject> m_iterator;
        private bool m_isDone;

        /// <summary>
        /// Constructor that assignes the enumerable that this adaptor maps to.
        /// </summary>
        public ObjectListAdaptor(IEnumerable<RigObject> list)
        {
            m_source   = list;
            // A fresh enumerator is taken from the source on each reset.
            m_iterator = list.GetEnumerator();
            // reset advances to the first element, so isDone is true at once for an empty list.
            reset();
        }

        /// <summary>
        /// Steps to next element.
        /// </summary>
        public void next()
        {
            m_isDone = !m_iterator.MoveNext();
        }

        /// <summary>
        /// Resets the enumeration.
        /// </summary>
        public void reset()
        {
            m_iterator.Dispose();
            m_iterator = m_source.GetEnumerator();
            // After reset the enumerator sits on an element, so get is valid unless isDone is
            // true.
            m_isDone = !m_iterator.MoveNext();
        }

        /// <summary>
        /// Gets the count of objects.
        /// </summary>
        public uint getSize()
        {
            // Count enumerates the source again, independently of the iterator's position.
            return (uint)m_source.Count();
        }

        /// <summary>
        /// Gets information of whether all objects have been enumerated.
        /// </summary>
        public bool isDone()
        {
            return m_isDone;
        }

        /// <summary>
        /// Gets the current object.
        /// </summary>
        public Rig.Interop.Core.IObject get()
        {
            // Only valid while isDone is false. Past the end, Current is undefined.
            return m_iterator.Current.ComPointer;
        }
    }
}
