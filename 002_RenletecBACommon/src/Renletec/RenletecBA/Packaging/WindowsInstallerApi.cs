namespace Renletec.RenletecBA.Packaging
{
    /// <summary>
    /// Windows Installer values that MsiApi compares with: the success code and the button sets of a
    /// message's UI hint (its low four bits, as in MessageBox's MB_* values).
    /// </summary>
    internal static class WindowsInstallerApi
    {
        public const int ERROR_SUCCESS = 0;

        public enum ResultDisplay
        {
            OK = 0,
            OKCancel = 1,
            YesNoCancel = 3,
            YesNo = 4,
        }
    }
}
