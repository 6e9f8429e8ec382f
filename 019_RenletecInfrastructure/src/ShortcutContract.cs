namespace Renletec.Infrastructure
{
    #region Shortcut grouping constants

    /// <summary>
    /// Defines constants for predefined groups.
    /// </summary>
    public static class ShortcutGroups
    {
        /// <summary>
        /// Group for navigation (between views).
        /// </summary>
        public const string Navigation = "Navi";

        /// <summary>
        /// Group for global tasks.
        /// </summary>
        public const string Global = "Global";

        /// <summary>
        /// Group for tasks within a view.
        /// </summary>
        public const string QuickAction = "QuickAction";

        /// <summary>
        /// Group for other tasks.
        /// </summary>
        public const string Other = "Other";
    }

    #endregion Shortcut grouping constants

    #region Shortcut constants

    /// <summary>
    /// Shortcut ids are "Group.Name", e.g. "Global.Save"; the navigation prefix is "Navi", not
    /// "Navigation".
    /// </summary>
    public static class Shortcuts
    {
        // Global tasks
        public const string GlobalImport = ShortcutGroups.Global + ".Import";
        public const string GlobalExport = ShortcutGroups.Global + ".Export";
        public const string GlobalNew = ShortcutGroups.Global + ".New";
        public const string GlobalSave = ShortcutGroups.Global + ".Save";
        public const string GlobalLoad = ShortcutGroups.Global + ".Load";
        public const string GlobalCopy = ShortcutGroups.Global + ".Copy";
        public const string GlobalUndo = ShortcutGroups.Global + ".Undo";

        // Navigation between views (by visiblity)
        public const string NaviGotoTools = ShortcutGroups.Navigation + ".GotoTools";
        public const string NaviGotoExtras = ShortcutGroups.Navigation + ".GotoExtras";
        public const string NaviGotoWorkspace = ShortcutGroups.Navigation + ".GotoWorkspace";
        /// <summary>
        /// The constant's name differs from its value's spelling; the value "Navi.GotoAttachments"
        /// is what gets matched.
        /// </summary>
        public const string NaviGotoAttachaments = ShortcutGroups.Navigation + ".GotoAttachments";
    }

    #endregion
}
