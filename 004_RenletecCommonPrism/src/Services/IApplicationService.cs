/*
 * Describes the application host: product identity, well-known folders, three settings hives, and
 * startup and shutdown composite commands, with a shutdown request that handlers can cancel
 * through CancelEventArgs.
 */
namespace Renletec.Common.Prism.Services
{
    using Renletec.Common.Services;
    using global::Prism.Commands;
    using System;
    using System.ComponentModel;

    public interface IApplicationService
    {
        Guid ProductID { get;  }

        string ProductName { get; }

        Version ProductVersion { get; }

        string SpecialBuild { get; }

        string StartupFolder { get; }

        string AppDataFolder { get; }

        string UserDataFolder { get; }

        string CommonDataFolder { get; }

        string CommonDocumentsFolder { get; }

        string TempFolder { get; }

        ISettingsHive UserSettings { get; }

        ISettingsHive AdminSettings { get; }

        ISettingsHive InstallSettings { get; }

        /// <summary>
        /// A Prism CompositeCommand runs every child command registered with it.
        /// </summary>
        CompositeCommand StartupCommand { get; }

        CompositeCommand ShutdownCommand { get; }

        bool IsShuttingDown { get; }

        event EventHandler<CancelEventArgs> ShutdownRequest;

        bool RequestShutdown();

        void Shutdown();
    }
}
