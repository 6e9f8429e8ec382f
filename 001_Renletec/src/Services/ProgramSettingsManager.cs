using Prism.Events;
using Renletec.Common.Prism.Services;

namespace Renletec
{
    /// <summary>
    /// The program's settings manager: once the modules are in, the application's startup command
    /// loads every settings provider's settings.
    /// </summary>
    public sealed class ProgramSettingsManager : SettingsManager
    {
        public ProgramSettingsManager(IApplicationService appService, IEventAggregator eventAggregator)
            : base(appService, eventAggregator)
        {
        }

        protected override void OnAppStartup() => Load();
    }
}
