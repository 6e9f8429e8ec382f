/*
 * Empty item provider: holds no items, counts zero, returns empty ranges and finds nothing, giving
 * index -1.
 */
using Renletec.Common.Data;
using RalmeLor.Services;
using Prism.Events;
using System.Collections.Generic;

namespace Renletec.DAL.SingleFile.Utility
{
    internal class ItemProviderStub<T> : IItemsProvider<T>
    {
        public bool Contains(T item) => false;

        public int FetchCount() => 0;
        public IList<T> FetchRange(int startIndex, int count) => new List<T>();
        public int IndexOf(T item) => -1;
    }
}
