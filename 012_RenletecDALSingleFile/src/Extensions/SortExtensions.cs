using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Renletec.DAL.SingleFile.Extensions
{
    internal static class SortExtensions
    {
        /// <summary>
        /// Orders the items by the named properties, the first description first. Names the item
        /// type lacks are skipped; no descriptions keep the table order.
        /// </summary>
        public static IEnumerable<T> Sort<T>(this IEnumerable<T> items, IEnumerable<SortDescription> sortDescription)
        {
            IOrderedEnumerable<T> sorted = null;
            foreach (SortDescription description in sortDescription ?? Enumerable.Empty<SortDescription>())
            {
                PropertyInfo property = typeof(T).GetProperty(description.PropertyName ?? string.Empty);
                if (property == null)
                {
                    continue;
                }

                Func<T, object> key = item => property.GetValue(item);
                bool descending = description.Direction == ListSortDirection.Descending;
                sorted = (sorted == null)
                    ? (descending ? items.OrderByDescending(key) : items.OrderBy(key))
                    : (descending ? sorted.ThenByDescending(key) : sorted.ThenBy(key));
            }
            return sorted ?? items;
        }
    }
}
