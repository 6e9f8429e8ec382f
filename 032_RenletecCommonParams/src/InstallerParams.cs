/*
 * Builds installer registry key paths under one root, plus bare subkey names for relative lookups.
 */
namespace Renletec.Common.Params
{
    public static class InstallerParams
    {
        public static readonly string RootKey = @"SOFTWARE\Taltefen\Installer";

        /// <summary>
        /// Static initializers run in textual order, so RootKey is set before these interpolations
        /// read it; moving RootKey below them would build these paths from an empty root.
        /// </summary>
        public static readonly string RenletecRootKey = $@"{RootKey}\RENLETEC";
        public static readonly string RalmeLorRootKey = $@"{RootKey}\RALMELOR";
        public static readonly string DbRootKey = $@"{RootKey}\Database";
        public static readonly string SyncRootKey = $@"{RootKey}\Sync";
        public static readonly string HelpRootKey = $@"{RootKey}\Help";
        public static readonly string FormReaderRootKey = $@"{RootKey}\FormReader";

        public static readonly string RenletecKey = "RENLETEC";
        public static readonly string DbKey = "Database";
        public static readonly string SyncKey = "Sync";
        public static readonly string HelpKey = "Help";
    }
}
