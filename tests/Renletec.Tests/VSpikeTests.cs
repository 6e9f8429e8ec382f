/*
 * Tests for the V-Spike import settings dialog and the V-Spike folder settings page. Both run a
 * CommonPrismTests.TestSettingsManager over the user settings of a HiveAppService. The first test
 * edits through the dialog's commands, saves, then reloads into a second view model over the same
 * manager to see what was stored. The second test resolves the folder page from a DryIoc
 * container, registered as an ISettingsProvider, so manager.Load and manager.Save drive it.
 */
using Prism.DryIoc;
using Prism.Ioc;
using Prism.Services.Dialogs;
using Renletec.Common.Prism.Interactivity;
using Renletec.Common.Prism.Services;
using Rig.GeoExchange;
using Rig.Module.VSpike.UI;
using Rig.Module.VSpike.UI.ViewModels;
using Xunit;
using DialogResult = Renletec.Common.Prism.Interactivity.DialogResult;

namespace Renletec.Tests
{
    public class VSpikeTests
    {
        [Fact]
        public void ImportSettingsAreEditedByTheDialogAndSavedWithoutTheFolder()
        {
            var app = new HiveAppService();
            var manager = new CommonPrismTests.TestSettingsManager(app, null);
            // The folder is seeded under Folders/VSpike before Load, so the dialog's Folder comes
            // from storage while ScanBoxLength (312) and IsFoam (true) are the values asserted
            // when nothing is stored.
            app.UserSettings.Write("Folders", "VSpike", "/scans");
            var dialog = new ImportParamsViewModel(manager);
            dialog.Load();
            Assert.Equal("/scans", dialog.Settings.Folder);
            Assert.Equal(312f, dialog.Settings.ScanBoxLength);
            Assert.True(dialog.Settings.IsFoam);

            // A unit button without its unit stays off.
            Assert.False(dialog.ToggleUnitsCommand.CanExecute(null));
            // The unit is passed as the command parameter; with a null parameter CanExecute was
            // false just above.
            dialog.ToggleUnitsCommand.Execute(GeoUnits.kUnitsInch);
            dialog.ToggleFoamCommand.Execute(false);
            dialog.Settings.PoseOffsetZ = 2.5f;
            // This folder edit is made only to show, after the reload, that the dialog's save
            // leaves the stored "/scans" in place.
            dialog.Settings.Folder = "/elsewhere";
            IDialogResult closed = null;
            dialog.RequestClose += result => closed = result;
            dialog.SaveCommand.Execute(null);
            // Cancel is the fallback if no result was set, so kYes can only come from the save
            // itself.
            Assert.Equal(ResultFlags.kYes, closed.Parameters.GetDialogResult(DialogResult.Cancel));
            Assert.False(dialog.Save());

            // A fresh view model over the same manager proves the values were read back from
            // storage and not kept by the first instance.
            var reloaded = new ImportParamsViewModel(manager);
            reloaded.Load();
            Assert.Equal(GeoUnits.kUnitsInch, reloaded.Settings.Units);
            Assert.False(reloaded.Settings.IsFoam);
            Assert.Equal(2.5f, reloaded.Settings.PoseOffsetZ);
            Assert.Equal("/scans", reloaded.Settings.Folder);

            // Cancel answers anything but yes, so the caller drops the edits.
            reloaded.RequestClose += result => closed = result;
            reloaded.CancelCommand.Execute(null);
            // OK is the fallback here, so the check fails if Cancel closes without setting a
            // result.
            Assert.NotEqual(ResultFlags.kYes, closed.Parameters.GetDialogResult(DialogResult.OK));
        }

        [Fact]
        public void FolderPageOffersTheDefaultFolderAndForgetsAnEmptyOne()
        {
            var container = new DryIocContainerExtension();
            // The container is made current before the page is resolved.
            ContainerLocator.SetContainerExtension(container);
            var app = new HiveAppService();
            var manager = new CommonPrismTests.TestSettingsManager(app, null);
            container.GetContainer().RegisterDelegate<IApplicationService>(_ => app);
            container.GetContainer().RegisterDelegate<ISettingsManager>(_ => manager);
            // A null interactivity service means the page has no folder dialog to show, which the
            // browse step below relies on.
            container.GetContainer().RegisterDelegate<IInteractivityService>(_ => null);
            // As the module registers it: the settings manager loads and saves the page.
            container.RegisterManySingleton<FolderSettingsViewModel>(typeof(ISettingsProvider), typeof(FolderSettingsViewModel));
            var page = container.Resolve<FolderSettingsViewModel>();
            var defaultFolder = VSpikeSettings.GetDefaultFolder(app);
            Assert.StartsWith(app.UserDataFolder, defaultFolder);
            Assert.EndsWith("V-Spike", defaultFolder);

            // Load reaches the page only through its ISettingsProvider registration, and fills in
            // the default folder because nothing is stored yet.
            manager.Load();
            Assert.Equal(defaultFolder, page.Settings.Folder);

            // Without a folder dialog the browse changes nothing.
            page.BrowseCommand.Execute(null);
            Assert.False(manager.IsDirty);

            page.Settings.Folder = "/scans";
            Assert.True(manager.IsDirty);
            Assert.False(manager.Save());
            Assert.Equal("/scans", app.UserSettings.Read("Folders", "VSpike", ""));

            // An empty folder removes the Folders/VSpike value instead of storing an empty string.
            page.Settings.Folder = "";
            manager.Save();
            Assert.False(app.UserSettings.ValueExists("Folders", "VSpike"));
            // Restore puts the computed default back, the value from GetDefaultFolder.
            page.RestoreCommand.Execute(null);
            Assert.Equal(defaultFolder, page.Settings.Folder);
        }
    }
}
