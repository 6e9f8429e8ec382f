using Prism.Ioc;
using Prism.Modularity;
using Prism.Mvvm;
using Renletec.Common.Params;
using Renletec.Common.Prism;
using Renletec.Common.Prism.Modularity;
using Renletec.Common.Prism.Services;
using Renletec.Infrastructure;
using Renletec.Module.Print.Services;
using Renletec.Module.Print.ViewModels;
using Renletec.Module.Print.ViewModels.Settings;
using Renletec.Module.Print.Views;
using Renletec.Module.Print.Views.Settings;
using Renletec.Services;

namespace Renletec.Module.Print
{
    /// <summary>
    /// The reports: the print command in the command bars, the report dialog it opens, the report
    /// folders in the settings and the report browser over those folders.
    /// </summary>
    [Module(ModuleName = "Print", OnDemand = false)]
    public class PrintModule : RenletecInteractiveModule
    {
        public override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            base.RegisterTypes(containerRegistry);

            // The interactivity service shows a dialog by its view's type name.
            containerRegistry.RegisterDialog<PrintView>();
            containerRegistry.RegisterView<PrintOperationsView>();
            containerRegistry.RegisterView<PrintOperationsSEView>();
            ViewModelLocationProvider.Register<PrintOperationsSEView, PrintOperationsViewModel>();
            // The settings manager loads and saves the folder page's view model, the one its view shows.
            if (containerRegistry.GetProductID() == Products.Guids.TaltefenSE)
            {
                containerRegistry.RegisterManySingleton<PrintFolderSettingsSEViewModel>(typeof(PrintFolderSettingsSEViewModel), typeof(ISettingsProvider));
            }
            else
            {
                containerRegistry.RegisterManySingleton<PrintFolderSettingsViewModel>(typeof(PrintFolderSettingsViewModel), typeof(ISettingsProvider));
            }
        }

        /// <summary>
        /// The SE edition prints from its measurement zone; Taltefen from the zones of the search,
        /// the client, the order and the production.
        /// </summary>
        protected override void InitializeNavigation()
        {
            bool isSE = AppService.ProductID == Products.Guids.TaltefenSE;
            var zones = isSE ? new[] { "MeasurementZone" } : new[] { "SearchZone", "ClientZone", "OrderZone", "ProductionZone" };
            var operations = new NavigationRegionView(isSE ? typeof(PrintOperationsSEView) : typeof(PrintOperationsView));
            foreach (var zone in zones)
            {
                NavigationService[zone]?[NavigationRegions.WorkspaceCommandbar].RegisterView(operations);
            }

            NavigationService.RegionManager.RegisterViewWithRegion(NavigationRegions.SettingsFolders, isSE ? typeof(PrintFolderSettingsSE) : typeof(PrintFolderSettings));
        }

        /// <summary>
        /// The report browser joins the librarian once all modules are in, over the report
        /// folders of the settings.
        /// </summary>
        protected override void OnApplicationStartup()
        {
            var librarian = Container.TryResolve<ILibrarian>();
            if (librarian != null)
            {
                ReportLibraryBrowser.Register(librarian, Container.TryResolve<ISettingsManager>());
            }
        }
    }
}
