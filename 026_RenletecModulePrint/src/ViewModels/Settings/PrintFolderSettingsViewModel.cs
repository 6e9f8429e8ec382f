using Renletec.Common.Params;
using Renletec.Common.Prism.Services;
using Renletec.Infrastructure.Interactivity.ViewModels;

namespace Renletec.Module.Print.ViewModels.Settings
{
    /// <summary>
    /// The report folders: the personal and the workgroup templates, and the exports.
    /// </summary>
    public class PrintFolderSettingsViewModel : FolderSettingsViewModel
    {
        public PrintFolderSettingsViewModel(ISettingsManager manager, IInteractivityService interactivityService)
            : base(manager, interactivityService)
        {
            Folders.Add(AppFolder.ReportsPersonal, new FolderValue(this));
            Folders.Add(AppFolder.ReportsWorkgroup, new FolderValue(this));
            Folders.Add(AppFolder.ReportsExport, new FolderValue(this));
        }
    }

    /// <summary>
    /// The report folders of the SE edition, a station of its own: its templates and the exports.
    /// </summary>
    public class PrintFolderSettingsSEViewModel : FolderSettingsViewModel
    {
        public PrintFolderSettingsSEViewModel(ISettingsManager manager, IInteractivityService interactivityService)
            : base(manager, interactivityService)
        {
            Folders.Add(AppFolder.ReportsPersonal, new FolderValue(this));
            Folders.Add(AppFolder.ReportsExport, new FolderValue(this));
        }
    }
}
