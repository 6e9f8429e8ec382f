using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Renletec.Common.Utility.Windows
{
    /// <summary>
    /// Attached settings of a DataGrid's column header menu (read by GridHideColumnBehavior), the
    /// defaults a column is reset to, and the grid's current sort.
    /// </summary>
    public static class DataGridExtensions
    {
        #region Header menu (DataGrid)

        /// <summary>Builds the header menu that shows and hides columns.</summary>
        public static readonly DependencyProperty CanUserHideColumnsProperty = Register("CanUserHideColumns", typeof(bool), false);

        /// <summary>A menu of the grid's own, which gets the columns as a submenu.</summary>
        public static readonly DependencyProperty HeaderContextMenuProperty = Register("HeaderContextMenu", typeof(ContextMenu), null);

        public static readonly DependencyProperty ColumnVisibilityHeaderProperty = Register("ColumnVisibilityHeader", typeof(object), null);

        public static readonly DependencyProperty ColumnVisibilityIconProperty = Register("ColumnVisibilityIcon", typeof(object), null);

        public static readonly DependencyProperty EnableShowAllProperty = Register("EnableShowAll", typeof(bool), false);

        public static readonly DependencyProperty EnableResizeToFitProperty = Register("EnableResizeToFit", typeof(bool), false);

        public static readonly DependencyProperty ShowAllHeaderProperty = Register("ShowAllHeader", typeof(object), null);

        public static readonly DependencyProperty ResizeToFitHeaderProperty = Register("ResizeToFitHeader", typeof(object), null);

        public static bool GetCanUserHideColumns(DataGrid grid) => (bool)grid.GetValue(CanUserHideColumnsProperty);

        public static ContextMenu GetHeaderContextMenu(DataGrid grid) => (ContextMenu)grid.GetValue(HeaderContextMenuProperty);

        public static object GetColumnVisibilityHeader(DataGrid grid) => grid.GetValue(ColumnVisibilityHeaderProperty);

        public static object GetColumnVisibilityIcon(DataGrid grid) => grid.GetValue(ColumnVisibilityIconProperty);

        public static bool GetEnableShowAll(DataGrid grid) => (bool)grid.GetValue(EnableShowAllProperty);

        public static bool GetEnableResizeToFit(DataGrid grid) => (bool)grid.GetValue(EnableResizeToFitProperty);

        public static object GetShowAllHeader(DataGrid grid) => grid.GetValue(ShowAllHeaderProperty);

        public static object GetResizeToFitHeader(DataGrid grid) => grid.GetValue(ResizeToFitHeaderProperty);

        #endregion

        #region Columns (DataGridColumn)

        /// <summary>Lists the column in the header menu; every column is listed unless it says not.</summary>
        public static readonly DependencyProperty CanUserHideColumnProperty = Register("CanUserHideColumn", typeof(bool), true);

        /// <summary>The width a column gets back when no stored width applies.</summary>
        public static readonly DependencyProperty DefaultWidthProperty = Register("DefaultWidth", typeof(DataGridLength), DataGridLength.Auto);

        public static readonly DependencyProperty DefaultVisibilityProperty = Register("DefaultVisibility", typeof(Visibility), Visibility.Visible);

        public static readonly DependencyProperty DefaultSortDirectionProperty = Register("DefaultSortDirection", typeof(ListSortDirection?), null);

        public static bool GetCanUserHideColumn(DataGridColumn column) => (bool)column.GetValue(CanUserHideColumnProperty);

        public static DataGridLength GetDefaultWidth(this DataGridColumn column) => (DataGridLength)column.GetValue(DefaultWidthProperty);

        public static Visibility GetDefaultVisibility(this DataGridColumn column) => (Visibility)column.GetValue(DefaultVisibilityProperty);

        public static ListSortDirection? GetDefaultSortDirection(this DataGridColumn column) => (ListSortDirection?)column.GetValue(DefaultSortDirectionProperty);

        #endregion

        /// <summary>
        /// The sort of the first sorted column, by its sort member path; null when no column is
        /// sorted.
        /// </summary>
        public static SortDescription? GetCurrentSortDescription(this DataGrid grid)
        {
            var column = grid.Columns.FirstOrDefault(c => c.SortDirection.HasValue);
            return column == null ? (SortDescription?)null : new SortDescription(column.SortMemberPath, column.SortDirection.Value);
        }

        private static DependencyProperty Register(string name, System.Type type, object defaultValue)
        {
            return DependencyProperty.RegisterAttached(name, type, typeof(DataGridExtensions), new PropertyMetadata(defaultValue));
        }
    }
}
