using System.ComponentModel;
using Renletec.Common.Prism;
using Renletec.Common.Prism.Services;
using Renletec.DAL;

namespace Renletec.Module.Digitizer.ViewModels
{
    /// <summary>
    /// The digitizer's settings page: the order in which scans take the feet.
    /// </summary>
    public class DigitizerSettingsViewModel : SettingsViewModel
    {
        public DigitizerSettingsViewModel(ISettingsManager manager, IInteractivityService interactivityService) : base(manager, interactivityService)
        {
            Settings.PropertyChanged += OnSettingsChanged;
        }

        public DigitizerSettings Settings { get; } = InstanceOf<DigitizerSettings>.Create();

        public override void Load(ISettingsManager manager)
        {
            Settings.Load(manager);
        }

        /// <summary>
        /// A new order applies to the next scan, so no restart is asked for.
        /// </summary>
        public override bool Save(ISettingsManager manager)
        {
            Settings.Save(manager);
            return false;
        }

        private void OnSettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            SettingsManager?.SetDirty();
        }
    }
}
