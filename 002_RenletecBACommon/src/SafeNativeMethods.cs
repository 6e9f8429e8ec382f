using Microsoft.Win32;

namespace Renletec.BA.Common
{
    /// <summary>
    /// Checks of the machine's state that the installer makes before it starts.
    /// </summary>
    internal static class SafeNativeMethods
    {
        /// <summary>
        /// True while Windows servicing or Windows Update waits for a restart to finish its work.
        /// </summary>
        public static bool IsRebootRequired()
        {
            using (var servicing = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Component Based Servicing\RebootPending"))
            using (var update = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\WindowsUpdate\Auto Update\RebootRequired"))
            {
                return servicing != null || update != null;
            }
        }
    }
}
