/*
 * Serves counts, pages and lookups for the items-provider interface from an in-memory list.
 */
using System.Collections.Generic;
using System.Linq;

namespace Renletec.Common.Data
{
    public class ListItemsProvider<T> : IItemsProvider<T>
    {
        private IList<T> m_list;

        public ListItemsProvider(IList<T> list)
        {
            m_list = list;
        }

        public int FetchCount()
        {
            return m_list.Count;
        }

        public IList<T> FetchRange(int startIndex, int count)
        {
            // Skip and Take clamp to the list, so a list of 250 asked for start 200, count 100
            // returns 50 items, and a start past the end returns an empty new list.
            return System.Linq.Enumerable.ToList<T>(System.Linq.Enumerable.Take<T>(System.Linq.Enumerable.Skip<T>(m_list, startIndex), count));
        }

        public bool Contains(T item)
        {
            return m_list.Contains(item);
        }

        public int IndexOf(T item)
        {
            return m_list.IndexOf(item);
        }
    }
}
