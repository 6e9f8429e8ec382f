namespace Renletec.Infrastructure
{
    /// <summary>
    /// User settings keys under which the views keep their layout (expanders, grid columns, tabs).
    /// </summary>
    public static class SettingsConstants
    {
        private const string kUIKey = "UI";

        /// <summary>
        /// Key of one view's layout, e.g. "UI\OrderBrowser".
        /// </summary>
        public static string GetUISettingsKey(string name)
        {
            return $@"{kUIKey}\{name}";
        }

        /// <summary>
        /// Key of a view's layout in one zone, e.g. "UI\ClientZone\Portfolio", so each zone keeps
        /// its own layout.
        /// </summary>
        public static string GetZoneSettingsKey(string zoneID, string name)
        {
            return $@"{kUIKey}\{zoneID}\{name}";
        }
    }
}
