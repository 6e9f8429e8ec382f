namespace Renletec.Infrastructure
{
    #region Regions

    /// <summary>
    /// Provides standardized region identifiers.
    /// </summary>
    public static class NavigationRegions
    {
        /// <summary>
        /// Workspace container.
        /// </summary>
        public const string Workspace = "renletec://shell/workspace/main";
        
        /// <summary>
        /// Workspace container (used for info bar).
        /// </summary>
        public const string WorkspaceInfobar = "renletec://shell/workspace/infobar";
        
        /// <summary>
        /// Workspace container (used for command bar).
        /// </summary>
        public const string WorkspaceCommandbar = "renletec://shell/workspace/commandbar";
        
        /// <summary>
        /// Tool container.
        /// </summary>
        public const string Tools = "renletec://shell/tools/main";

        /// <summary>
        /// Tool container (used for info bar).
        /// </summary>
        public const string ToolsInfobar = "renletec://shell/tools/infobar";
        
        /// <summary>
        /// Tool container (used for command bar).
        /// </summary>
        public const string ToolsCommandbar = "renletec://shell/tools/commandbar";
        
        /// <summary>
        /// Extra content container.
        /// </summary>
        public const string Extras = "renletec://shell/extras/main";

        /// <summary>
        /// Extra content container (used for info bar).
        /// </summary>
        public const string ExtrasInfobar = "renletec://shell/extras/infobar";
        
        /// <summary>
        /// Extra content container (used for command bar).
        /// </summary>
        public const string ExtrasCommandbar = "renletec://shell/extras/commandbar";

        /// <summary>
        /// Pinning of extra content container.
        /// </summary>
        public const string ExtrasPin = "renletec://shell/extras/pin";

        /// <summary>
        /// Navigator container.
        /// </summary>
        public const string Navigator = "renletec://shell/navigator";

        /// <summary>
        /// Attachments container.
        /// </summary>
        public const string Attachments = "renletec://shell/attachments";
        
        /// <summary>
        /// Settings container.
        /// </summary>
        public const string Settings = "renletec://shell/settings";

        /// <summary>
        /// Container for general settings.
        /// </summary>
        public const string SettingsGeneral = "renletec://shell/settings/general";

        /// <summary>
        /// Container for folder settings.
        /// </summary>
        public const string SettingsFolders = "renletec://shell/settings/folders";

        /// <summary>
        /// Container for exchange settings.
        /// </summary>
        public const string SettingsDataExchange = "renletec://shell/settings/exchange";

        /// <summary>
        /// Container for exchange folder settings.
        /// </summary>
        public const string SettingsDXFolders = "renletec://shell/settings/exchange/folders";

        /// <summary>
        /// Container for engine settings.
        /// </summary>
        public const string SettingsEngine = "renletec://shell/settings/engine";

        /// <summary>
        /// Model editor toolbar region.
        /// </summary>
        public const string ModelEditorToolbar = "renletec://model/editor/toolbar";

        /// <summary>
        /// Model editor toolbar configuration region.
        /// </summary>
        public const string ModelEditorConfig = "renletec://model/editor/toolbar/cfg";

        /// <summary>
        /// Model editor extra control region.
        /// </summary>
        public const string ModelEditorExt = "renletec://model/editor/ext";

        /// <summary>
        /// Model editor indicator region.
        /// </summary>
        public const string ModelEditorIndicators = "renletec://model/editor/indicators";
    }

    /// <summary>
    /// Names under which the left and right viewers' scoped region managers are registered; must
    /// match on both sides.
    /// </summary>
    public static class ScopedRegionManagers
    {
        /// <summary>
        /// The left viewer's scoped region manager.
        /// </summary>
        public const string LeftViewer = "LeftViewRM";

        /// <summary>
        /// The right viewer's scoped region manager.
        /// </summary>
        public const string RightViewer = "RightViewRM";
    }

    #endregion Regions

    #region Zones

    /// <summary>
    /// Zone names used as string identifiers; renaming one breaks every module that refers to the
    /// old value.
    /// </summary>
    public static class NavigationZones
    {
        public const string Search = "SearchZone";
        public const string Client = "ClientZone";
        public const string Order = "OrderZone";
        public const string Modeller = "ModellerZone";
        public const string Production = "ProductionZone";
        public const string Settings = "SettingsZone";
        public const string Measurement = "MeasurementZone";
    }

    #endregion

    #region Groups

    /// <summary>
    /// Numeric group ids for the workspace, tools, extras and attachments regions.
    /// </summary>
    public static class NavigationRegionGroup
    {
        public const int Workspace = 1;
        public const int Tools = 2;
        public const int Extras = 3;
        public const int Attachments = 4;
    }

    #endregion

    #region Ordering

    /// <summary>
    /// Defines standard offset positions for unified ordering.
    /// </summary>
    public static class NavigationDisplayOrder
    {
        /// <summary>
        /// Steps of 10 leave room to insert entries between; Measurement shares Order's slot (20)
        /// and Milling shares Production's (40).
        /// </summary>
        public const int Search = 0;
        public const int Client = Search + 10;
        public const int Order = Client + 10;
        public const int Measurement = Order;
        public const int Modeller = Measurement + 10;
        public const int Production = Modeller + 10;
        public const int Milling = Production;
        public const int Attachments = Production + 10;
        public const int Exchange = Attachments + 10;
        public const int Settings = Exchange + 10;
        /// <summary>
        /// Hardware sits 30 past Settings, at 90, leaving a wider gap for entries after settings.
        /// </summary>
        public const int Hardware = Settings + 30;
    }

    #endregion Ordering
}
