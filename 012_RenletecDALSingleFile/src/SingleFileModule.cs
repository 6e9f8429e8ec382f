/*
 * Prism module that registers the single-file data layer in the DryIoc container and ties the
 * DatasetManager's lifetime to the application's. Each data service is a singleton, several
 * exposed under more than one interface. Services derived from DAServiceBase get Initialize called
 * when resolved, so they pick up a manager that is already running. Application startup
 * initializes the manager and shutdown disposes it.
 */
using Renletec.Common.Params;
using Renletec.Common.Prism;
using Renletec.Common.Prism.Modularity;
using Renletec.DAL.Services;
using Renletec.DAL.SingleFile.Services;
using RalmeLor.Services;
using DryIoc;
using Prism.DryIoc;
using Prism.Ioc;
using Prism.Modularity;

namespace Renletec.DAL.SingleFile
{
    /// <summary>
    /// OnDemand = false makes Prism load the module at startup rather than on request.
    /// </summary>
    [Module(ModuleName = "Standalone DAL", OnDemand = false)]
    public class SingleFileModule : RenletecModule
    {
        public override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            base.RegisterTypes(containerRegistry);
            // Registration runs only for the TaltefenSE product; other products get none of these
            // services and the startup and shutdown hooks below find no DatasetManager.
            if (containerRegistry.GetProductID() != Products.Guids.TaltefenSE)
            {
                return;
            }

            // RegisterManySingleton maps one shared instance to every listed type, so all
            // interfaces of a service resolve the same object.
            containerRegistry.RegisterManySingleton<DatasetManager>(typeof(IDatasetManager), typeof(DatasetManager));
            containerRegistry.RegisterManySingleton<ClientDAService>(typeof(IClientDAService), typeof(IClientDAService2));
            containerRegistry.RegisterManySingleton<ExchangeDAService>(typeof(IExchangeDAService), typeof(IExchangeDAService2), typeof(IExchangeDAService3));
            containerRegistry.RegisterSingleton<IListDAService, ListDAService>();
            containerRegistry.RegisterSingleton<IMeasurementDAService, MeasurementDAService>();
            containerRegistry.RegisterSingleton<IOrderDAService, OrderDAService>();
            containerRegistry.RegisterSingleton<IProductionDAService, ProductionDAService>();
            containerRegistry.RegisterManySingleton<WorkflowDAService>(typeof(IWorkflowDAService), typeof(IWorkflowDAService2));
            containerRegistry.RegisterManySingleton<SearchService>(typeof(ISearchService), typeof(ISearchService2));
            // The SE edition's data files name this extension; they are imported into this store.
            containerRegistry.RegisterSingleton<IExchangeImportExtension, RalmeLorImportExtension>();

            // The initializer runs for every resolved service assignable to DAServiceBase, calling
            // Initialize once it is built.
            containerRegistry.GetContainer().RegisterInitializer<DAServiceBase>((service, resolver) => service.Initialize());
        }

        protected override void OnApplicationStartup()
        {
            base.OnApplicationStartup();
            // The registration check avoids resolving an unregistered manager when RegisterTypes
            // returned early.
            if (Container.IsRegistered<DatasetManager>())
            {
                Container.Resolve<DatasetManager>().Initialize();
            }
        }

        protected override void OnApplicationShutdown()
        {
            if (Container.IsRegistered<DatasetManager>())
            {
                // The manager is disposed before the base shutdown runs.
                Container.Resolve<DatasetManager>().Dispose();
            }
            base.OnApplicationShutdown();
        }
    }
}
