/*
 * View model for the settings page that edits the VSpike data folder. The module also registers it
 * as an ISettingsProvider. It owns its own VSpikeSettings, and Load and Save touch only the folder
 * group. The Browse and Restore commands change Folder, and any property change on the settings
 * marks the settings manager dirty.
 */
namespace Rig.Module.VSpike.UI.ViewModels {
    using Renletec.Common.Prism;
    using Renletec.Common.Prism.Interactivity;
    using Renletec.Common.Prism.Services;
    using Renletec.Common.Utility;
    using Prism.Commands;
    using System.ComponentModel;
    using System.Windows.Input;

    public class FolderSettingsViewModel : SettingsViewModel {
        public FolderSettingsViewModel(ISettingsManager manager, IInteractivityService interactivityService, IApplicationService appService) : base(manager, interactivityService) {
            m_appService = appService;

            m_cmdBrowse = new DelegateCommand(OnBrowseExecute);
            m_cmdRestore = new DelegateCommand(OnRestoreExecute);

            // m_settings is already built here, because field initializers run before the
            // constructor body. Every later change to the settings therefore reaches
            // OnSettingsChanged.
            m_settings.PropertyChanged += OnSettingsChanged;
        }

        public ICommand BrowseCommand {
            get {
                return m_cmdBrowse;
            }
        }

        public ICommand RestoreCommand {
            get {
                return m_cmdRestore;
            }
        }

        public VSpikeSettings Settings {
            get {
                return m_settings;
            }
        }

        public override void Load(ISettingsManager manager) {
            m_settings.Load(manager, VSpikeSettings.Options.kFolder);

            // With no stored folder the page shows the default path. AcceptChanges makes that
            // default the baseline rather than a pending edit.
            if (string.IsNullOrEmpty(m_settings.Folder)) {
                m_settings.Folder = VSpikeSettings.GetDefaultFolder(m_appService);
                m_settings.AcceptChanges();
            }
        }

        public override bool Save(ISettingsManager manager) {
            m_settings.Save(manager, VSpikeSettings.Options.kFolder);
            // Only the folder group is written, and the method returns false in every case.
            return false;
        }

        private void OnBrowseExecute() {
            // An empty result, such as a cancelled dialog, leaves Folder unchanged.
            var folder = InteractivityService.SafeBrowseFolderDialog(m_settings.Folder);
            if (string.IsNullOrEmpty(folder)) {
                return;
            }
            m_settings.Folder = folder;
        }

        private void OnRestoreExecute() {
            m_settings.Folder = VSpikeSettings.GetDefaultFolder(m_appService);
        }

        private void OnSettingsChanged(object sender, PropertyChangedEventArgs e) {
            // When no manager is set, the change is not reported.
            if (SettingsManager is not null) {
                SettingsManager.SetDirty();
            }
        }

        private readonly DelegateCommand m_cmdBrowse, m_cmdRestore;
        private readonly IApplicationService m_appService;
        private readonly VSpikeSettings m_settings = VSpikeSettings.CreateInstance();
    }
}
