/*
 * Holds the user, admin and install settings hives with dirty tracking, and exposes Load, Save
 * (which returns a bool), SetDirty and Flush.
 */
namespace Renletec.Common.Prism.Services
{
    using Renletec.Common.Services;

    public interface ISettingsManager
    {
        ISettingsHive UserSettings { get; }

        ISettingsHive AdminSettings { get; }

        ISettingsHive InstallSettings { get; }

        bool IsDirty { get; }

        void Load();

        bool Save();

        void SetDirty();

        void Flush();
    }
}
