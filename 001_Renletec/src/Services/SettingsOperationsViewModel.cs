using Renletec.Common.Prism.Services;
using Renletec.Infrastructure.Interactivity.ViewModels;

namespace Renletec
{
    /// <summary>
    /// Save and undo of the settings zone: saves every page's settings through the settings
    /// manager, reloads them on undo, and asks before leaving the zone or closing with unsaved
    /// changes.
    /// </summary>
    public sealed class SettingsOperationsViewModel : SettingsOperationsBaseViewModel
    {
        public SettingsOperationsViewModel(ISettingsManager manager, IInteractivityService interactionService, IApplicationService appService)
            : base(manager, interactionService, appService)
        {
        }

        /// <summary>The pages stay as they are when the zone is left or shown again.</summary>
        public override void OnNavigatingFromZone(string zoneID)
        {
        }

        public override void OnNavigatedToZone(string zoneID)
        {
        }
    }
}
