/*
 * Folder settings view model for the MillCenter client: it keeps the base folder settings handling
 * and, in the constructor, adds the MillImports folder entry that the export dialog uses as its
 * default location.
 */
namespace Renletec.Module.MC.Client.ViewModels
{
    using Renletec.Common.Params;
    using Renletec.Common.Prism.Interactivity;
    using Renletec.Common.Prism.Services;
    using Renletec.Infrastructure.Interactivity.ViewModels;

    /// <summary>
    /// MC specific CDC client settings.
    /// </summary>
    public class MCFolderSettingsViewModel : FolderSettingsViewModel
    {
        public MCFolderSettingsViewModel(ISettingsManager manager, IInteractivityService interactivityService)
            : base(manager, interactivityService)
		{
            this.Folders.Add(AppFolder.MillImports, new FolderValue(this));
        }
    }
}
