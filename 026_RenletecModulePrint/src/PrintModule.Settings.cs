using Prism.Ioc;
using Renletec.Common.Prism.Services;
using Renletec.Infrastructure;
using Renletec.Module.Print.ViewModels.Settings;
using Renletec.Module.Print.Views.Settings;

namespace Renletec.Module.Print
{
    public partial class PrintModule
    {
        /// <summary>The settings manager loads and saves the page's view model, the one its view shows.</summary>
        partial void RegisterSettings(IContainerRegistry containerRegistry, bool isSE)
        {
            if (isSE)
            {
                containerRegistry.RegisterManySingleton<PrintFolderSettingsSEViewModel>(typeof(PrintFolderSettingsSEViewModel), typeof(ISettingsProvider));
            }
            else
            {
                containerRegistry.RegisterManySingleton<PrintFolderSettingsViewModel>(typeof(PrintFolderSettingsViewModel), typeof(ISettingsProvider));
            }
        }

        partial void RegisterSettingsViews(bool isSE)
        {
            NavigationService.RegionManager.RegisterViewWithRegion(NavigationRegions.SettingsFolders, isSE ? typeof(PrintFolderSettingsSE) : typeof(PrintFolderSettings));
        }
    }
}
