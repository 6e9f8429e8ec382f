// Stand-in for Prism.DryIoc's PrismApplication (not served by any registry here), written from
// 004's TaltefenApplication, which overrides its hooks: on startup it builds the container, the
// module catalog, the region adapters and behaviors, the shell and the modules, in that order, and
// shows the shell as the main window.
using System.Windows;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;

namespace Prism.DryIoc
{
    public abstract class PrismApplication : Application
    {
        private DryIocContainerExtension m_container;

        public IContainerProvider Container => m_container;

        /// <summary>
        /// Builds everything: the container and the services Prism gives, the application's
        /// registrations, the module catalog, the region adapters and behaviors, the shell (which
        /// becomes MainWindow), then the modules; the shell is shown last.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            m_container = new DryIocContainerExtension();
            ContainerLocator.SetContainerExtension(m_container);
            var catalog = CreateModuleCatalog();
            RegisterRequiredTypes(catalog);
            RegisterTypes(m_container);
            ConfigureModuleCatalog(catalog);
            ConfigureRegionAdapterMappings(Container.Resolve<RegionAdapterMappings>());
            ConfigureDefaultRegionBehaviors(Container.Resolve<IRegionBehaviorFactory>());

            var shell = CreateShell();
            if (shell != null)
            {
                RegionManager.SetRegionManager(shell, Container.Resolve<IRegionManager>());
                MainWindow = shell;
            }

            InitializeModules();
            shell?.Show();
        }

        /// <summary>Makes the main window.</summary>
        protected abstract Window CreateShell();

        /// <summary>Registers the application's own services.</summary>
        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        // The application (004's TaltefenApplication) gives its own catalog, adapters and behaviors.
        protected abstract IModuleCatalog CreateModuleCatalog();

        protected abstract void ConfigureModuleCatalog(IModuleCatalog moduleCatalog);

        protected abstract void ConfigureRegionAdapterMappings(RegionAdapterMappings regionAdapterMappings);

        protected abstract void ConfigureDefaultRegionBehaviors(IRegionBehaviorFactory regionBehaviors);

        protected virtual void InitializeModules()
        {
            Container.Resolve<IModuleManager>().Run();
        }

        private void RegisterRequiredTypes(IModuleCatalog catalog)
        {
            // Made here, on the UI thread, so UIThread subscribers are posted to it.
            var eventAggregator = new EventAggregator();
            m_container.Instance.RegisterDelegate(typeof(IEventAggregator), _ => eventAggregator);
            m_container.Instance.RegisterDelegate(typeof(IModuleCatalog), _ => catalog);
            m_container.RegisterSingleton(typeof(IModuleManager), typeof(ModuleManager));
            m_container.RegisterSingleton(typeof(IRegionManager), typeof(RegionManager));
            m_container.RegisterSingleton(typeof(RegionAdapterMappings), typeof(RegionAdapterMappings));
            m_container.RegisterSingleton(typeof(IRegionBehaviorFactory), typeof(RegionBehaviorFactory));
        }
    }
}
