/*
 * Stores and restores UI state in an ISettingsHive: expander open state, data grid columns and the
 * selected tab, each under a key and name pair. Grid columns are stored under one sub-key per
 * column index, holding visibility, display index, width and sort direction, and when loading, any
 * part that was never stored is reset to the column's default. The folder methods pick the admin
 * settings for workgroup folders and the user settings for all others, and fall back to the
 * folder's default path. Each method returns without doing anything when the settings object or
 * the control is null.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Renletec.Common.Params;
using Renletec.Common.Prism.Services;
using Renletec.Common.Services;
using Renletec.Common.Utility.Windows;
using Prism.Ioc;

namespace Renletec.Infrastructure.Extensions
{
    /// <summary>
    /// Provides extension methods for <see cref="ISettingsHive"/>.
    /// </summary>
    public static class SettingsExtensions
    {
        #region Expander

        public static void Save(this ISettingsHive settings, Expander expander, string key, string name)
        {
            if (settings == null || expander == null) return;
            // A disabled expander's state is not saved, so a forced collapsed state does not
            // overwrite the user's stored choice.
            if (!expander.IsEnabled) return;
            settings.Write(key, name, expander.IsExpanded);
        }

        /// <summary>
        /// defaultValue only applies when no value is stored.
        /// </summary>
        public static void Load(this ISettingsHive settings, Expander expander, string key, string name, bool defaultValue)
        {
            if (settings == null || expander == null) return;
            expander.IsExpanded = settings.Read(key, name, defaultValue);
        }

        #endregion

        #region Data grid

        /// <summary>
        /// Writes four values per column, keyed by the column's position in Columns and not by its
        /// display position, so loading must use the same column order.
        /// </summary>
        public static void Save(this ISettingsHive settings, DataGrid grid, string key)
        {
            if (settings == null || grid == null) return;

            for (int i = 0; i < grid.Columns.Count; ++i)
            {
                // For example, key "Orders" and column 2 give the sub-key "Orders\Column2".
                string columnKey = String.Format("{0}\\Column{1}", key, i);

                bool isVisible = (grid.Columns[i].Visibility == Visibility.Visible);
                settings.Write(columnKey, "IsVisible", isVisible);

                int displayIndex = grid.Columns[i].DisplayIndex;
                settings.Write(columnKey, "DisplayIndex", displayIndex);

                // The width is stored as whole pixels; casting truncates, so 120.7 is stored as
                // 120.
                int actualWidth = (int)grid.Columns[i].ActualWidth;
                settings.Write(columnKey, "Width", actualWidth);

                // Stored as 1 for ascending, 0 for descending and -1 when unsorted.
                int sortValue = SortDirectionToInt(grid.Columns[i].SortDirection);
                settings.Write(columnKey, "Sorting", sortValue);
            }
        }

        /// <summary>
        /// Restores columns saved by the grid Save method. A column with no stored sub-key gets its
        /// default visibility, width and sort direction, and each value that is missing or out of
        /// range is dealt with on its own.
        /// </summary>
        public static void Load(this ISettingsHive settings, DataGrid grid, string key)
        {
            if (settings == null || grid == null) return;

            for (int i = 0; i < grid.Columns.Count; ++i)
            {
                string columnKey = String.Format("{0}\\Column{1}", key, i);
                // A null name checks whether the column's sub-key exists at all.
                if (!settings.ValueExists(columnKey, null))
                {
                    // A column with no stored data is fully reset to its defaults, and its display
                    // index is left as it is.
                    grid.Columns[i].Visibility = grid.Columns[i].GetDefaultVisibility();
                    grid.Columns[i].Width = grid.Columns[i].GetDefaultWidth();
                    grid.Columns[i].SortDirection = grid.Columns[i].GetDefaultSortDirection();
                    continue;
                }

                if (settings.ValueExists(columnKey, "IsVisible"))
                {
                    bool isVisible = settings.Read(columnKey, "IsVisible", true);
                    grid.Columns[i].Visibility = (isVisible ? Visibility.Visible : Visibility.Collapsed);
                }
                else
                {
                    grid.Columns[i].Visibility = grid.Columns[i].GetDefaultVisibility();
                }

                // -1 means no stored index; a stored value at or above the column count is ignored.
                int displayIndex = settings.Read(columnKey, "DisplayIndex", -1);
                // For example, in a 5-column grid a stored index of 5 or -1 is ignored and the
                // column keeps its current position.
                if (displayIndex >= 0 && displayIndex < grid.Columns.Count)
                {
                    grid.Columns[i].DisplayIndex = displayIndex;
                }

                if (settings.ValueExists(columnKey, "Width"))
                {
                    int width = settings.Read(columnKey, "Width", -1);
                    // A stored width of zero or less, which can happen when a column was never
                    // laid out, falls back to the default width.
                    if (width <= 0)
                        grid.Columns[i].Width = grid.Columns[i].GetDefaultWidth();
                    else
                        grid.Columns[i].Width = new DataGridLength(width);
                }
                else
                {
                    grid.Columns[i].Width = grid.Columns[i].GetDefaultWidth();
                }

                if (settings.ValueExists(columnKey, "Sorting"))
                {
                    int sortValue = settings.Read(columnKey, "Sorting", -1);
                    // Any stored negative value clears the sort, so -1 round-trips to no sort.
                    grid.Columns[i].SortDirection = IntToSortDirection(sortValue);
                }
                else
                {
                    grid.Columns[i].SortDirection = grid.Columns[i].GetDefaultSortDirection();
                }
            }
        }

        /// <summary>
        /// Inverse of SortDirectionToInt: 0 gives Descending, a positive value gives Ascending and
        /// a negative value gives null.
        /// </summary>
        private static ListSortDirection? IntToSortDirection(int value)
        {
            if (0 == value) return ListSortDirection.Descending;
            if (0 < value) return ListSortDirection.Ascending;
            return null;
        }

        private static int SortDirectionToInt(ListSortDirection? value)
        {
            // Unsorted gives -1, which the loader turns back into null.
            if (value == null || !value.HasValue) return -1;
            return (ListSortDirection.Ascending == value.Value ? 1 : 0);
        }

        #endregion

        #region Tab control

        public static void Save(this ISettingsHive settings, TabControl tabControl, string key, string name)
        {
            if (settings == null || tabControl == null) return;
            // The selected index is saved as is, including -1 when no tab is selected.
            settings.Write(key, name, tabControl.SelectedIndex);
        }

        public static void Load(this ISettingsHive settings, TabControl tabControl, string key, string name, int defaultValue)
        {
            if (settings == null || tabControl == null) return;
            // The stored index is applied without any range check.
            tabControl.SelectedIndex = settings.Read(key, name, defaultValue);
        }

        #endregion

        #region Folders

        /// <summary>
        /// With no manager, the folder type's built-in default is returned. Otherwise the stored
        /// "Folders" value is read from admin settings for workgroup folders or from user settings
        /// for other folders, with the default used when nothing is stored.
        /// </summary>
        public static string GetFolder(this ISettingsManager manager, AppFolder folderType)
        {
            if (manager == null)
                return folderType.ToDefaultFolder();

            var settings = (folderType.IsWorkgroupFolder() ? manager.AdminSettings : manager.UserSettings);
            return settings.Read("Folders", folderType.ToKeyName(), folderType.ToDefaultFolder());
        }

        public static string GetFolderEnsureLocation(this ISettingsManager manager, AppFolder folderType)
        {
            string path = GetFolder(manager, folderType);
            // A blank path is returned as it is, without trying to create it.
            if (!String.IsNullOrWhiteSpace(path) && !Directory.Exists(path))
            {
                // if folder doesn't exist, try to create it
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch (Exception)
                {
                    // A null result tells the caller the folder could not be created, for example
                    // because access was denied or the path is invalid.
                    path = null;
                }
            }

            return path;
        }

        /// <summary>
        /// Writes to the same hive and key that GetFolder reads, so a folder set here is what
        /// GetFolder returns. A null manager is ignored.
        /// </summary>
        public static void SetFolder(this ISettingsManager manager, string folder, AppFolder folderType)
        {
            if (manager == null) return;

            var settings = (folderType.IsWorkgroupFolder() ? manager.AdminSettings : manager.UserSettings);
            settings.Write("Folders", folderType.ToKeyName(), folder);
        }

        #endregion
    }
}
