using System.Linq;
using System.Windows;
using System.Windows.Interop;
using Prism.DryIoc;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Mvvm;
using Renletec.Activator;
using Renletec.Common.Prism;
using Renletec.Common.Prism.Modularity;
using Renletec.Common.Prism.Services;
using Renletec.Common.Utility;
using Renletec.Common.Xml;
using Renletec.Infrastructure;
using Renletec.Infrastructure.CommandLine;
using Renletec.Infrastructure.Extensions;
using Renletec.Infrastructure.Interactivity;
using Renletec.Infrastructure.Interactivity.Extensions;
using Renletec.Resources;
using Renletec.Services;
using Renletec.Views;
using Rig.Interop;

namespace Renletec
{
    /// <summary>
    /// The program. TaltefenApplication and Prism build it in this order: the services
    /// (RegisterTypes), the module catalog over the module folders, the region adapters, the shell
    /// (CreateShell), then the modules (InitializeModules, which here also starts the engine before
    /// them and the application after them); the shell is shown last, and once the program is idle
    /// the command line is handled and the start is over.
    /// </summary>
    public partial class App : TaltefenApplication
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // The licence callback shows its dialogs on the thread that first asks for the
            // activator: this one, the user interface's.
            _ = BootstrapActivator.Current;
            base.OnStartup(e);
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            var appService = new ProgramService();
            appService.Initialiaze();
            containerRegistry.GetContainer().RegisterDelegate<IApplicationService>(_ => appService);
            containerRegistry.RegisterSingleton<ISettingsManager, ProgramSettingsManager>();
            containerRegistry.RegisterManySingleton<ShellNavigation>(typeof(IZoneNavigationService), typeof(ShellNavigation));
            // After Prism's own services: its dialog service gives way to the program's.
            containerRegistry.RegisterInteractivity();
            Renletec.DAL.Ioc.IocExtensions.RegisterTypes(containerRegistry);

            containerRegistry.RegisterView<SettingsView>();
            containerRegistry.RegisterView<SettingsOperationsView>();
            ViewModelLocationProvider.Register<SettingsOperationsView, SettingsOperationsViewModel>();

            // Every part's schemas are in the program's Schema folder.
            XsdPathResolver.Create(appService.StartupFolder.Combine("Schema"));
        }

        protected override string[] GetModuleFolders()
        {
            var appService = Container.Resolve<IApplicationService>();
            return new[]
            {
                appService.GetSpecialAppFolder(SpecialAppFolder.AppModules),
                appService.GetSpecialAppFolder(SpecialAppFolder.DXFormatParsers),
            };
        }

        /// <summary>The engine and the splash window need the shell's window handle before it shows.</summary>
        protected override Window CreateShell()
        {
            var shell = Container.Resolve<Shell>();
            new WindowInteropHelper(shell).EnsureHandle();
            return shell;
        }

        protected override void InitializeModules()
        {
            var appService = Container.Resolve<IApplicationService>();
            SplashWindowManager.Create(new SplashWindow(), appService);
            SplashWindowManager.ShowExpirationMessage(BootstrapActivator.HasWarnings);

            StartEngine(appService);

            // The modules find the default shortcuts and the program's own zones; the key binding
            // service is made here, on the user interface's thread.
            var navigation = Container.Resolve<ShellNavigation>();
            Container.Resolve<IKeyBindingService>().InitializeDefaultBindings(navigation);
            navigation.RegisterZone(NavigationZones.Modeller, Strings.ID_ZONE_MODELLER, NavigationDisplayOrder.Modeller);
            var settings = navigation.RegisterZone(NavigationZones.Settings, Strings.ID_ZONE_SETTINGS, NavigationDisplayOrder.Settings);
            settings[NavigationRegions.Workspace].RegisterView(new NavigationRegionView(typeof(SettingsView)));
            settings[NavigationRegions.WorkspaceCommandbar].RegisterView(new NavigationRegionView(typeof(SettingsOperationsView)));

            base.InitializeModules();

            navigation.InitializeNavigation(NavigationRegions.Navigator);
            appService.StartupCommand.Execute(null);
            navigation.RequestNavigate(navigation.Zones.First(zone => zone.IsRegistered).ZoneID);
            SplashWindowManager.Destory();
        }

        protected override void OnModuleLoading(IModuleInfo moduleInfo)
        {
            SplashWindowManager.SetStep(moduleInfo.ModuleName);
        }

        /// <summary>
        /// The native engine, before the modules, which register with its plug-in manager: the
        /// plug-ins with the program's services for them, their 3D and 2D formats, the renderer on
        /// the shell's window, the model engine with the plug-ins' extensions, and the device
        /// manager over the plug-ins.
        /// </summary>
        private void StartEngine(IApplicationService appService)
        {
            var schemaFolder = XsdPathResolver.Current.RootFolder;
            var plugins = PluginManager.CreateInstance();
            plugins.RegisterClassFactory(new SingletonClassFactory(
                Container.Resolve<Rig.Interop.Com.IInteractivityService>(), CommonTypenameConstants.COMMON_TYPENAME_INTERACTIVITY_SERVICE));
            foreach (var folder in new[] { SpecialAppFolder.FormatParsers, SpecialAppFolder.DeviceDrivers, SpecialAppFolder.HALDrivers, SpecialAppFolder.EngineExtensions })
            {
                plugins.LoadPluginsFromFolder(appService.GetSpecialAppFolder(folder));
            }

            plugins.StartPlugins();
            GeoFormatManager.Current.Initialize();
            OverlayManager.Current.Initialize();

            RenderManager.CreateInstance(new RenderManagerInitParams { PrimaryWindow = MainWindow }).SchemaFolder = schemaFolder;
            var models = ModelManager.CreateInstance();
            models.RegisterExtensions(plugins);
            models.SchemaFolder = schemaFolder;
            DeviceManager.CreateInstance(plugins);
        }

        /// <summary>
        /// Once the program is up and idle: a file named on the command line is opened, and from
        /// now on the licence callback no longer stops the program.
        /// </summary>
        protected override void ProcessCommandLine(StartupEventArgs e)
        {
            if (e.Args.Length > 0)
            {
                Container.Resolve<IEventAggregator>().GetEvent<OpenFileEvent>().Publish(new OpenFileEventArgs(e.Args[0]));
            }

            BootstrapActivator.Current.IsApplicationStarted = true;
        }

        /// <summary>The engine goes in the reverse order of its start; the renderer went with the shell.</summary>
        protected override void OnExit(ExitEventArgs e)
        {
            DeviceManager.Current?.Dispose();
            ModelManager.Current?.Dispose();
            PluginManager.Current?.Dispose();
            base.OnExit(e);
        }
    }
}
