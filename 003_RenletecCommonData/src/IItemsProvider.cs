using System.Collections.Generic;

namespace Renletec.Common.Data
{
    /// <summary>
    /// The source a VirtualizingCollection fetches its items from, one page at a time.
    /// </summary>
    public interface IItemsProvider<T>
    {
        int FetchCount();

        IList<T> FetchRange(int startIndex, int count);

        bool Contains(T item);

        int IndexOf(T item);
    }
}
