/*
 * Walks an IList<T> by index as an IEnumerator<T>, starting before the first item and advancing
 * one position per MoveNext until the captured count is reached.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Renletec.Common.Utility
{
    /// <summary>
    /// IList를 List 처럼 Enumeration시키기 위한 Iterator 
    /// </summary>
    /// <typeparam name="T">아이템의 형식</typeparam>
    public sealed class ListEnumerator<T> : IEnumerator<T>
    {
        private IList<T>    m_list;
        private int         m_count;
        private int         m_position = -1;

        public ListEnumerator(IList<T> list)
        {
            m_list = list;
            // The count is read once here, so items added or removed later don't change where
            // MoveNext stops.
            m_count = list.Count;
        }

        public T Current => m_list[m_position];

        public void Dispose()
        {
            m_list = null;
            GC.SuppressFinalize(this);
        }

        object IEnumerator.Current => m_list[m_position];
        public bool          MoveNext() => ++m_position < m_count;
        public void          Reset()    => m_position = -1;
    }
}
