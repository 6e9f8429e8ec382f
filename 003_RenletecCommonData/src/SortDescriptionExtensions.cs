/*
 * Builds an SQL ORDER BY fragment from sort descriptions, each rendered as the property name
 * followed by ASC or DESC. Entries with a blank property name are skipped, and a null or empty
 * list gives an empty string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Renletec.Common.Utility;

namespace Renletec.Common.Data
{
    public static class SortDescriptionExtensions
    {
        public static string ToSqlSort(this SortDescription value)
        {
            // A blank property name yields an empty string rather than a bare direction.
            if(string.IsNullOrWhiteSpace(value.PropertyName)) return string.Empty;
            return string.Format("{0} {1}", value.PropertyName, value.Direction.ToSqlSort());
        }

        public static string ToSqlSort(this IList<SortDescription> value)
        {
            if (value == null) return string.Empty;
            // A single entry is rendered directly, skipping the builder; an empty list never
            // enters the loop and returns an empty string.
            if (1 == value.Count) return ToSqlSort(value[0]);
            StringBuilder sortBuilder = new StringBuilder();
            foreach(var item in value)
            {
                if(string.IsNullOrWhiteSpace(item.PropertyName)) continue;
                sortBuilder.AppendString(item.PropertyName, ',');
                sortBuilder.Append(' ').Append(item.Direction.ToSqlSort());
            }
            return sortBuilder.ToString();
        }
    }
}
