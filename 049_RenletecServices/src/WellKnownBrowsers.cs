namespace Renletec.Services
{
    /// <summary>
    /// Names of the library browsers the modules look up in <see cref="ILibrarian"/>.
    /// </summary>
    public static class WellKnownBrowsers
    {
        public const string ReportBrowser = "ReportBrowser";

        public const string BlockBrowser = "BlockBrowser";
    }
}
