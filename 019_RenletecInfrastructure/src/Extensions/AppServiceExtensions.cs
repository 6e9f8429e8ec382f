using System;
using System.Windows.Controls;
using Renletec.Common.Params;
using Renletec.Common.Prism.Services;
using Renletec.Common.Utility;

namespace Renletec.Infrastructure.Extensions
{
    /// <summary>
    /// Provides extension methods for <see cref="IApplicationService"/>.
    /// </summary>
    public static class AppServiceExtensions
    {
        /// <summary>
        /// UI state helpers below do nothing when the service is null, so views can call them
        /// before a service exists; the DataGrid overloads write one subkey per column under the
        /// key.
        /// </summary>
        public static void SaveUser(this IApplicationService appService, Expander expander, string key, string name)
        {
            if (appService == null) return;
            appService.UserSettings.Save(expander, key, name);
        }

        /// <summary>
        /// The default applies only when the setting has no stored value (expanded unless given);
        /// a null service leaves the expander's current state untouched.
        /// </summary>
        public static void LoadUser(this IApplicationService appService, Expander expander, string key, string name, bool defaultValue = true)
        {
            if (appService == null) return;
            appService.UserSettings.Load(expander, key, name, defaultValue);
        }

        public static void SaveUser(this IApplicationService appService, DataGrid grid, string key)
        {
            if (appService == null) return;
            appService.UserSettings.Save(grid, key);
        }

        public static void LoadUser(this IApplicationService appService, DataGrid grid, string key)
        {
            if (appService == null) return;
            appService.UserSettings.Load(grid, key);
        }

        public static void SaveUser(this IApplicationService appService, TabControl tabControl, string key, string name)
        {
            if (appService == null) return;
            appService.UserSettings.Save(tabControl, key, name);
        }

        /// <summary>
        /// The default is the tab index used when none is stored; a stored index is applied as is,
        /// with no range check here.
        /// </summary>
        public static void LoadUser(this IApplicationService appService, TabControl tabControl, string key, string name, int defaultValue)
        {
            if (appService == null) return;
            appService.UserSettings.Load(tabControl, key, name, defaultValue);
        }

        /// <summary>
        /// Gets a special application folder.
        /// </summary>
        /// <param name="service">Application service</param>
        /// <param name="specialFolder">Type of special folder</param>
        /// <returns>Path of special folder.</returns>
        public static string GetSpecialAppFolder(this IApplicationService service, SpecialAppFolder specialFolder)
        {
            // Unlike the UI helpers, a null service throws here, because a path cannot be built
            // without the startup and data folders.
            if (service == null)
                throw new ArgumentNullException("service");

            switch (specialFolder)
            {
                // Binaries and plug-ins resolve under the startup folder, while schemas and block
                // and shape libraries resolve under the application data folder; moving an entry
                // between the two changes where it is looked up.
                case SpecialAppFolder.AppModules:
                    return service.StartupFolder.Combine("Modules2");
                case SpecialAppFolder.DeviceDrivers:
                    return service.StartupFolder.Combine("Devices");
                case SpecialAppFolder.FormatParsers:
                    return service.StartupFolder.Combine("Formats");
                case SpecialAppFolder.HALDrivers:
                    return service.StartupFolder.Combine("Hardware");
                case SpecialAppFolder.XSDSchemas:
                    return service.AppDataFolder.Combine("Schema");
                case SpecialAppFolder.AppBlockLibrary:
                    return service.AppDataFolder.Combine("Blocks");
                case SpecialAppFolder.AppShapeLibrary:
                   return service.AppDataFolder.Combine("Shapes");
                case SpecialAppFolder.ServiceModules:
                    return service.StartupFolder.Combine("Services2");
                case SpecialAppFolder.DXFormatParsers:
                    return service.StartupFolder.Combine("Exchange");
                case SpecialAppFolder.EngineExtensions:
                    return service.StartupFolder.Combine("Engine.Extensions");
                // A value added to SpecialAppFolder without a case here throws at runtime rather
                // than falling back to a folder.
                default:
                    throw new ArgumentException("Unknown special application folder");
            }
        }

        public static string CombineFilePath(this IApplicationService service,
            SpecialAppFolder specialFolder, string fileName)
        {
            // Throws on a null service or an unknown folder, as GetSpecialAppFolder does.
            return GetSpecialAppFolder(service, specialFolder).Combine(fileName);
        }

        private const string kDesktopIni = "desktop.ini";

        /// <summary>
        /// Attempts to creates a desktop.ini in the user application data directory to give it a custom icon.
        /// </summary>
        /// <param name="service">Application service</param>
        public static void CustomizeWindowsFolder(this IApplicationService service)
        {
            // Runs once per user data folder: an existing desktop.ini is never rewritten, so
            // changing the icon target needs the old file deleted first.
            if (service == null) return;

            // check if desktop.ini exists
            string filePath = service.UserDataFolder.Combine(kDesktopIni);
            if (System.IO.File.Exists(filePath)) return;

            // Any failure removes a partly written file, so the next start tries again from
            // scratch.
            try
            {
                //get the name of the dll we want to use
                string dllfile = System.Reflection.Assembly.GetEntryAssembly().Location;
                string dirname = System.IO.Path.GetDirectoryName(dllfile);
                // The icon is taken from a shell library next to the entry assembly, not from the
                // entry assembly itself.
                dllfile = dirname.Combine("Renletec.Windows.Shell.dll");
                
                //write the desktop.ini
                using (System.IO.StreamWriter writer = new System.IO.StreamWriter(filePath, false, System.Text.Encoding.ASCII))
                {
                    // The file is written as ASCII, so a path containing non-ASCII characters
                    // cannot be written unchanged.
                    writer.WriteLine("[.ShellClassInfo]");
                    // The ",1" selects icon index 1 inside that library.
                    writer.WriteLine(String.Format("IconResource={0},1", dllfile));
                }

                //set the file's attribute to be "hidden"
                System.IO.File.SetAttributes(filePath, System.IO.FileAttributes.Hidden);
            }
            catch (Exception)
            {
                // we don't want errors here to take down the whole app
                if (System.IO.File.Exists(filePath))
                    System.IO.File.Delete(filePath);
            }
        }
    }
}
