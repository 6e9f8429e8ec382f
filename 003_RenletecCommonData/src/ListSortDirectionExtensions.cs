/*
 * Turns a sort direction into the SQL keyword ASC or DESC.
 */
using System.ComponentModel;

namespace Renletec.Common.Data
{
    public static class ListSortDirectionExtensions
    {
        public static string ToSqlSort(this ListSortDirection direction)
        {
            return (direction == ListSortDirection.Ascending ? "ASC" : "DESC");
        }

        public static string ToSqlSort(this ListSortDirection? direction)
        {
            // A null direction falls back to ASC.
            if(!(direction.HasValue && direction.HasValue)) return "ASC";
            return ToSqlSort(direction.Value);
        }
    }
}
