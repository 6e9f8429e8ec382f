/*
 * Adds a column-visibility menu to a DataGrid's column header area when the grid's
 * CanUserHideColumns attached value is set. The menu is built once the grid is loaded, or on a
 * later layout pass when the header presenter is missing while the grid is hidden. It holds one
 * checkable item per hideable column, either in a new context menu or in a tagged submenu appended
 * to a supplied header menu, plus optional Show All and Resize To Fit items. Checking an item
 * changes its column's Visibility, and Show All re-checks every column item afterward.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Xaml.Behaviors;
using Renletec.Common.Utility.Windows.Resources;

namespace Renletec.Common.Utility.Windows.Behaviors
{
    /// <summary>
    /// This behavior allow hide columns in a <see cref="DataGrid"/>.
    /// </summary>
    public class GridHideColumnBehavior : Behavior<DataGrid>
    {
        #region Internal Constants

        /// <summary>
        /// Tag that marks the submenu holding the column items inside a supplied menu, so
        /// SyncronizeMenu can find it again.
        /// </summary>
        private const string kContainerTag = "ItemsContainer";

        #endregion Internal Constants

        #region Private Fields

        /// <summary>
        /// Handlers are kept in fields so the same delegate instances are added and later removed.
        /// </summary>
        private RoutedEventHandler m_showAllHandler;
        private RoutedEventHandler m_loadedHandler;
        private RoutedEventHandler m_resizeToFitHandler;
        private EventHandler m_layoutUpdatedHandler;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Initialize internal objects.
        /// </summary>
        public GridHideColumnBehavior()
        {
            m_showAllHandler = OnShowAllColumns;
            m_loadedHandler = DataGrid_Loaded;
            m_resizeToFitHandler = OnResizeToFit;
            m_layoutUpdatedHandler = DataGrid_LayoutUpdated;
        }

        #endregion Public Constructors

        #region Protected Methods

        /// <inheritdoc/>
        protected override void OnAttached()
        {
            base.OnAttached();
            if (AssociatedObject == null)
            {
                return;
            }
            // An already loaded grid will not raise Loaded again, so the menu is built at once.
            if (!AssociatedObject.IsLoaded)
            {
                AssociatedObject.Loaded += m_loadedHandler;
            }
            else
            {
                SetupHeaderMenu();
            }
        }

        /// <inheritdoc/>
        protected override void OnDetaching()
        {
            AssociatedObject.Loaded -= m_loadedHandler;
            base.OnDetaching();
        }

        #endregion Protected Methods

        #region Private Methods

        private void DataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            SetupHeaderMenu();
            // Unsubscribing here means the menu is built only on the first Loaded.
            AssociatedObject.Loaded -= m_loadedHandler;
        }

        private void DataGrid_LayoutUpdated(object sender, EventArgs e)
        {
            // Runs on every layout pass until the grid is visible, then tries setup once and
            // unsubscribes; if the header presenter is still missing while the grid is visible, no
            // further retry is scheduled.
            if (AssociatedObject != null && AssociatedObject.IsVisible)
            {
                SetupHeaderMenu();
                AssociatedObject.LayoutUpdated -= m_layoutUpdatedHandler;
            }
        }

        private void SetupHeaderMenu()
        {
            if (!DataGridExtensions.GetCanUserHideColumns(AssociatedObject))
            {
                return;
            }
            // The header presenter exists only once the template is applied; for a hidden grid it
            // may be missing, so setup is deferred to LayoutUpdated.
            DataGridColumnHeadersPresenter columnHeaders = AssociatedObject.FindChild<DataGridColumnHeadersPresenter>();
            if (columnHeaders == null)
            {
                if (!AssociatedObject.IsVisible)
                {
                    AssociatedObject.LayoutUpdated += m_layoutUpdatedHandler;
                }

                return;
            }
            ContextMenu contextMenu = DataGridExtensions.GetHeaderContextMenu(AssociatedObject);
            ItemsControl container = null;
            // Without a supplied HeaderContextMenu the column items go straight into a fresh menu;
            // with one, a separator and a submenu headed by ColumnVisibilityHeader (ID_VISIBILITY
            // when null) are appended and receive the items.
            if (contextMenu == null)
            {
                columnHeaders.ContextMenu = new ContextMenu();
                container = columnHeaders.ContextMenu;
            }
            else
            {
                columnHeaders.ContextMenu = contextMenu;
                columnHeaders.ContextMenu.Items.Add(new Separator());
                var columnsItem = new MenuItem();
                columnsItem.Header = DataGridExtensions.GetColumnVisibilityHeader(AssociatedObject);
                if (columnsItem.Header == null)
                {
                    columnsItem.Header = Strings.ID_VISIBILITY;
                }
                columnsItem.Icon = DataGridExtensions.GetColumnVisibilityIcon(AssociatedObject);
                columnsItem.Tag = kContainerTag;
                columnHeaders.ContextMenu.Items.Add(columnsItem);
                container = columnsItem;
            }
            int visibilityItemsCount = 0;
            // Columns are listed sorted by the string form of each header, so headers of any type,
            // including non-comparable objects, can be ordered.
            foreach (DataGridColumn column in AssociatedObject.Columns.OrderBy(col => col.Header?.ToString()))
            {
                // Columns with CanUserHideColumn false get no menu item, though Show All still
                // makes them visible.
                if (DataGridExtensions.GetCanUserHideColumn(column))
                {
                    // Each item starts checked only for a Visible column, and its Tag keeps the
                    // column for SetItemIsCheked and SyncronizeMenu.
                    var item = new MenuItem
                    {
                        Header = column.Header,
                        IsCheckable = true,
                        IsChecked = column.Visibility == Visibility.Visible,
                        Tag = column
                    };
                    item.Checked += OnColumnItemCheked;
                    item.Unchecked += OnColumnItemUncheked;
                    container.Items.Add(item);
                    visibilityItemsCount++;
                }
            }
            // Show All and Resize To Fit follow a separator and appear only when at least one
            // column item exists and at least one option is enabled; for example, three hideable
            // columns with only ShowAll enabled give three items, a separator and one Show All
            // item.
            if (visibilityItemsCount > 0)
            {
                bool multipleOptions = DataGridExtensions.GetEnableShowAll(AssociatedObject) || DataGridExtensions.GetEnableResizeToFit(AssociatedObject);
                if (!multipleOptions)
                {
                    return;
                }
                container.Items.Add(new Separator());
                if (DataGridExtensions.GetEnableShowAll(AssociatedObject))
                {
                    var clearItem = new MenuItem();
                    clearItem.Header = DataGridExtensions.GetShowAllHeader(AssociatedObject);
                    if (clearItem.Header == null)
                    {
                        clearItem.Header = Strings.ID_SHOW_ALL;
                    }
                    clearItem.Click += m_showAllHandler;
                    container.Items.Add(clearItem);
                }
                if (DataGridExtensions.GetEnableResizeToFit(AssociatedObject))
                {
                    var resizeToFitItem = new MenuItem();
                    resizeToFitItem.Header = DataGridExtensions.GetResizeToFitHeader(AssociatedObject);
                    if (resizeToFitItem.Header == null)
                    {
                        resizeToFitItem.Header = Strings.ID_RESIZE_TO_FIT;
                    }
                    resizeToFitItem.Click += m_resizeToFitHandler;
                    container.Items.Add(resizeToFitItem);
                }
            }
        }

        private void OnShowAllColumns(object sender, RoutedEventArgs e)
        {
            // Every column is made visible, including ones without a menu item; layout update and
            // menu sync run only if some column changed.
            bool updated = false;
            foreach (DataGridColumn column in AssociatedObject.Columns)
            {
                if (column.Visibility != Visibility.Visible)
                {
                    column.Visibility = Visibility.Visible;
                    updated = true;
                }
            }
            if (updated)
            {
                AssociatedObject.UpdateLayout();
                SyncronizeMenu();
            }
        }

        private void OnResizeToFit(object sender, RoutedEventArgs e)
        {
            foreach (var column in AssociatedObject.Columns)
            {
                // Auto width sizes each column to fit its header and cell content.
                column.Width = DataGridLength.Auto;
            }
            AssociatedObject.UpdateLayout();
        }

        private void OnColumnItemCheked(object sender, RoutedEventArgs e)
        {
            SetItemIsCheked(sender as MenuItem, true);
        }

        private void OnColumnItemUncheked(object sender, RoutedEventArgs e)
        {
            SetItemIsCheked(sender as MenuItem, false);
        }

        private void SetItemIsCheked(MenuItem item, bool isChecked)
        {
            // Menu items whose Tag is not a column are ignored.
            if (!(item.Tag is DataGridColumn effectedColumn))
            {
                return;
            }
            // The early returns skip UpdateLayout when the column already matches the check state,
            // as happens when SyncronizeMenu re-checks items for columns Show All just made
            // visible.
            if (isChecked)
            {
                if (effectedColumn.Visibility != Visibility.Visible)
                {
                    effectedColumn.Visibility = Visibility.Visible;
                }
                else
                {
                    return;
                }
            }
            else if (effectedColumn.Visibility == Visibility.Visible)
            {
                // Unchecking sets Hidden rather than Collapsed; every test in this class treats
                // any value other than Visible as hidden.
                effectedColumn.Visibility = Visibility.Hidden;
            }
            else
            {
                return;
            }
            AssociatedObject.UpdateLayout();
        }

        private void SyncronizeMenu()
        {
            DataGridColumnHeadersPresenter columnHeaders = AssociatedObject.FindChild<DataGridColumnHeadersPresenter>();
            if (columnHeaders == null || columnHeaders.ContextMenu == null)
            {
                return;
            }

            // The submenu is found by comparing each MenuItem's Tag string with kContainerTag;
            // when none matches, the column items sit directly in the context menu.
            ItemsControl columnsItem = columnHeaders.ContextMenu.Items
                .Cast<object>()
                .Where(i => i is MenuItem && ((MenuItem)i).Tag != null && ((MenuItem)i).Tag.ToString() == kContainerTag)
                .FirstOrDefault() as MenuItem;

            if (columnsItem == null)
            {
                columnsItem = columnHeaders.ContextMenu;
            }

            foreach (var item in columnsItem.Items
                .Cast<object>()
                .Where(i => i is MenuItem && ((MenuItem)i).Tag != null && ((MenuItem)i).Tag is DataGridColumn)
                .Select(i => (MenuItem)i))
            {
                // Checking an item raises Checked, which reaches SetItemIsCheked and returns early
                // because Show All has already made the column Visible.
                item.IsChecked = true;
            }
        }

        private UIElement FindInivisibleParent()
        {
            // Walks up the visual tree from the grid and returns the first element that is not
            // visible, or null once a parent is missing or is not a UIElement.
            UIElement parent = AssociatedObject;
            while (parent != null)
            {
                if (!parent.IsVisible)
                {
                    break;
                }
                parent = VisualTreeHelper.GetParent(parent) as UIElement;
            }
            return parent;
        }

        #endregion Private Methods
    }
}
