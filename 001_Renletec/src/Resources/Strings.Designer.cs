namespace Renletec.Resources
{
    using System.Resources;

    /// <summary>The shell's texts (Strings.resx).</summary>
    public static class Strings
    {
        private static ResourceManager s_resourceManager;

        private static ResourceManager ResourceManager
            => s_resourceManager ?? (s_resourceManager = new ResourceManager("Renletec.Resources.Strings", typeof(Strings).Assembly));

        /// <summary>Die zertifizierte Zeit Ihrer Lizenz läuft am {0:d} ab.</summary>
        public static string FMT_WARNING_CERTIFIEDTIME => ResourceManager.GetString("FMT_WARNING_CERTIFIEDTIME");

        /// <summary>Ihre Lizenz läuft am {0:d} ab.</summary>
        public static string FMT_WARNING_EXPIRATION => ResourceManager.GetString("FMT_WARNING_EXPIRATION");

        /// <summary>Verbleibende Einheiten Ihrer Lizenz: {0}</summary>
        public static string FMT_WARNING_UNITCOUNTER => ResourceManager.GetString("FMT_WARNING_UNITCOUNTER");

        /// <summary>Info</summary>
        public static string ID_ABOUT => ResourceManager.GetString("ID_ABOUT");

        /// <summary>Modellierung</summary>
        public static string ID_ZONE_MODELLER => ResourceManager.GetString("ID_ZONE_MODELLER");

        /// <summary>Einstellungen</summary>
        public static string ID_ZONE_SETTINGS => ResourceManager.GetString("ID_ZONE_SETTINGS");
    }
}
