/*
 * Index-based enumerator for any IReadOnlyList; it re-reads Count on every MoveNext.
 */
using System.Collections;
using System.Collections.Generic;


namespace Rig.Interop.Core
{
    /// <summary>
    /// Short implementation detail of an IReadonlyList enumerator.
    /// </summary>
    /// <typeparam name="T">The item type in the list.</typeparam>
    internal sealed class ReadonlyListEnumerator<T>: IEnumerator<T>
    {
        public T Current { get { return m_current; } }


        object IEnumerator.Current { get { return Current; } }


        public void Dispose()
        {
            m_current = default(T);
        }


        /// <summary>
        /// For a list of two items, the first two calls return items 0 and 1 and leave the index at
        /// 1, then 2. The third call finds the index equal to Count, sets it to 3 and clears
        /// Current, and every later call returns false.
        /// </summary>
        public bool MoveNext()
        {
            if (m_index < m_list.Count)
            {
                m_current = m_list[m_index];
                m_index += 1;
                return true;
            }

            if (m_index == m_list.Count)
            {
                m_index = m_list.Count + 1;
                m_current = default(T);
            }
            return false;
        }


        /// <summary>
        /// Returns to the start, so the same enumerator can walk the list again.
        /// </summary>
        public void Reset()
        {
            m_index = 0;
            m_current = default(T);
        }


        public ReadonlyListEnumerator(IReadOnlyList<T> list)
        {
            m_list = list;
            m_current = default(T);
        }


        private readonly IReadOnlyList<T> m_list;


        private int m_index;


        private T m_current;
    }
}
