/*
 * Shows the data flow's station ID as a settings page. An edit goes straight into this page's own
 * DataFlowSettings instance and marks the settings manager dirty when there is one. Load reads the
 * stored value and refreshes the binding, and Save writes only the station ID back.
 */
using Renletec.Common.Prism;
using Renletec.Common.Prism.Services;
using Renletec.DAL;

namespace RalmeLor.Module.DataFlow.ViewModels.Settings {
    /// <summary>
    /// The station ID of the data flow's settings.
    /// </summary>
    public class GeneralSettingsViewModel : SettingsViewModel {
        public GeneralSettingsViewModel(ISettingsManager manager, IInteractivityService interactivityService)
            : base(manager, interactivityService) {
        }

        public string StationID {
            get => m_settings.StationID;
            set {
                // An unchanged value returns here, so setting the same ID again neither marks the
                // settings dirty nor raises a change notice.
                if (m_settings.StationID == value) {
                    return;
                }
                m_settings.StationID = value;
                SettingsManager?.SetDirty();
                NotifyPropertyChanged(nameof(StationID));
            }
        }

        public override void Load(ISettingsManager manager) {
            m_settings.Load(manager);
            NotifyPropertyChanged(nameof(StationID));
        }

        public override bool Save(ISettingsManager manager) {
            m_settings.Save(manager);
            return false;
        }

        private readonly DataFlowSettings m_settings = InstanceOf<DataFlowSettings>.Create();
    }
}
