using Renletec.Common.Prism.Services;

namespace RalmeLor.Module.DataFlow.ViewModels.Settings {
    /// <summary>
    /// The folder the data files are opened from and saved to.
    /// </summary>
    public class FolderSettingsViewModel : Renletec.Infrastructure.Interactivity.ViewModels.FolderSettingsViewModel {
        public FolderSettingsViewModel(ISettingsManager manager, IInteractivityService interactivityService)
            : base(manager, interactivityService) {
            Folders.Add(DataFlowSettings.kFolder, new FolderValue(this));
        }
    }
}
