/*
 * Wraps an in-memory list of ListValue entries so it can be paged and searched either as the
 * values themselves or as their Uid keys. Lookups by value hand off to the Guid overloads, so both
 * views agree on membership and position.
 */
using System.Collections.Generic;
using System.Linq;

using Renletec.Common.Data;

namespace Renletec.DAL.SingleFile.Dataset
{
    internal class ListValueProvider : IItemsProvider<ListValue>, IItemsProvider<System.Guid>
    {
        public ListValueProvider()
        {
            Items = new List<ListValue>();
        }

        /// <summary>
        /// Keeps the caller's list reference, so later changes to that list show through Items.
        /// </summary>
        public ListValueProvider(IList<ListValue> items)
        {
            Items = items;
        }

        /// <summary>
        /// Copies the sequence into a new list, detaching Items from its source.
        /// </summary>
        public ListValueProvider(IEnumerable<ListValue> items)
        {
            Items = new List<ListValue>(items);
        }

        public IList<ListValue> Items { get; private set; }

        public bool Contains(System.Guid item)
        {
            return Items.Any(i => i.Uid == item);
        }

        public bool Contains(ListValue item)
        {
            if (item == default(ListValue))
                return false;

            return Contains(item.Uid);
        }

        public int FetchCount()
        {
            return Items.Count;
        }

        /// <summary>
        /// Skip and Take tolerate out-of-range arguments, so a start past the end yields an empty
        /// list instead of an error.
        /// </summary>
        public IList<ListValue> FetchRange(int startIndex, int count)
        {
            return Items.Skip(startIndex).Take(count).ToList();
        }

        /// <summary>
        /// Linear scan that returns the first position whose Uid matches, or -1 when none does.
        /// </summary>
        public int IndexOf(System.Guid item)
        {
            for (int i = 0, e = Items.Count; i < e; i++)
            {
                if (Items[i].Uid == item)
                    return i;
            }

            return -1;
        }

        public int IndexOf(ListValue item)
        {
            if (item == default(ListValue))
                return -1;

            return IndexOf(item.Uid);
        }

        IList<System.Guid> IItemsProvider<System.Guid>.FetchRange(int startIndex, int count)
        {
            return Items.Skip(startIndex).Take(count).Select(i => i.Uid).ToList();
        }
    }
}
