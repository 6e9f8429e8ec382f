namespace Renletec.Common.Prism;

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using global::Prism.Ioc;
using global::Prism.Modularity;
using global::Prism.Regions;
using global::Prism.Regions.Behaviors;
using Renletec.Common.Prism.Modularity;
using Renletec.Common.Prism.Regions;
using Renletec.Common.Prism.Services;
using Renletec.Common.Utility;
using Renletec.Common.Utility.Windows;

/// <remarks>
/// Implements Prism's PrismApplication by providing Taltefen specific services registration.
/// </remarks>
public abstract class TaltefenApplication : global::Prism.DryIoc.PrismApplication
{
    /// <summary>
    /// Window message id shared by every copy of the app, because it is registered from the same
    /// mutex id. A second copy broadcasts it and the running copy comes to the front.
    /// </summary>
    private static readonly uint s_msgBroadcastActivate;

    private static SingleGlobalInstance? s_instanceMutex;

    private readonly List<ModuleLoadErrorInfo> m_loadErrors = new();

    /// <summary>
    /// Initializes the <see cref="TaltefenApplication"/> class.
    /// </summary>
    static TaltefenApplication()
    {
        // Made in the static constructor, so the single-instance check has run before OnStartup is
        // called.
        s_instanceMutex = new(1000, true);
        s_msgBroadcastActivate = WindowExtensions.RegisterWindowMessage(s_instanceMutex.MutexId);
    }

    /// <value>The load errors.</value>
    public ICollection<ModuleLoadErrorInfo> LoadErrors => m_loadErrors;

    /// <summary>
    /// Gets the folders to scan for modules.
    /// </summary>
    /// <returns>The module folders.</returns>
    protected abstract string[] GetModuleFolders();

    /// <summary>
    /// Raises the <see cref="E:System.Windows.Application.Startup" /> event.
    /// </summary>
    /// <param name="e">A <see cref="T:System.Windows.StartupEventArgs" /> that contains the event data.</param>
    protected override void OnStartup(StartupEventArgs e)
    {
        // A second copy only signals the first one and then exits. Shutdown here happens before
        // Prism has built anything.
        if (!s_instanceMutex!.IsSingleInstance)
        {
            WindowExtensions.BroadcastMessage(s_msgBroadcastActivate, IntPtr.Zero, IntPtr.Zero);
            Shutdown();
            return;
        }

        // Closing the main window ends the app even while other windows are still open.
        ShutdownMode = ShutdownMode.OnMainWindowClose;

        DispatcherUnhandledException += OnDispatcherUnhandledException;
        AppDomain.CurrentDomain.UnhandledException += OnAppUnhandledException;

        try
        {
            // The Prism base builds the container, the modules and the shell. MainWindow is only
            // set after this call returns.
            base.OnStartup(e);

            var mainWindow = MainWindow;
            // The hook receives the activation broadcast from later copies.
            mainWindow.AddHook(new HwndSourceHook(MessageHandler));

            // Wait for the first UI render to be completed before
            // continuing execution, we need the UI interaction since
            // some of the functionalities we need uses keyboard interactions (ALT+TAB)
            // and mouse interactions (Click-drag-drop).
            this.Dispatcher.Invoke(
                DispatcherPriority.ApplicationIdle,
                new Action(() => ProcessCommandLine(e)));
        }
        catch (Exception ex)
        {
            // Any failure during startup ends the app. The exception is passed to the unhandled-exception hook first.
            OnAppUnhandledException(this, new UnhandledExceptionEventArgs(ex, true));
            Shutdown();
        }
    }

    /// <summary>
    /// Configures the region adapter mappings.
    /// </summary>
    /// <param name="regionAdapterMappings">The region adapter mappings to populate.</param>
    protected override void ConfigureRegionAdapterMappings(RegionAdapterMappings regionAdapterMappings)
    {
        regionAdapterMappings.RegisterMapping<System.Windows.Controls.Primitives.Selector, SelectorRegionAdapter>();
        regionAdapterMappings.RegisterMapping<System.Windows.Controls.ContentControl, ContentControlRegionAdapter>();
        // Plain ItemsControl regions use the zone-aware adapter in place of Prism's default.
        regionAdapterMappings.RegisterMapping<System.Windows.Controls.ItemsControl, ZoneItemsControlRegionAdapter>();
        regionAdapterMappings.RegisterMapping<System.Windows.Controls.StackPanel, StackPanelRegionAdapter>();
        // ContextMenu derives from ItemsControl but gets its own mapping, so its items are merged
        // rather than handled as zone items.
        regionAdapterMappings.RegisterMapping<System.Windows.Controls.ContextMenu, MergingItemsControlRegionAdapter>();
    }

    /// <summary>
    /// Configures the default region behaviors.
    /// </summary> <param name="regionBehaviors">The region behaviors to populate.</param>
    protected override void ConfigureDefaultRegionBehaviors(IRegionBehaviorFactory regionBehaviors)
    {
        // AddIfMissing keeps any behavior that is already registered under the same key.
        regionBehaviors.AddIfMissing<BindRegionContextToDependencyObjectBehavior>("ContextToDependencyObject");
        regionBehaviors.AddIfMissing<RegionManagerRegistrationBehavior>(RegionManagerRegistrationBehavior.BehaviorKey);
        regionBehaviors.AddIfMissing<RegionMemberLifetimeBehavior>("RegionMemberLifetimeBehavior");
        regionBehaviors.AddIfMissing<ClearChildViewsRegionBehavior>("ClearChildViews");
        regionBehaviors.AddIfMissing<AutoPopulateRegionBehavior>("AutoPopulate");
        regionBehaviors.AddIfMissing<DestructibleRegionBehavior>("IDestructibleRegionBehavior");
        regionBehaviors.AddIfMissing<ActiveAwareExRegionBehavior>("ActiveAwareEx");
        regionBehaviors.AddIfMissing<SyncRegionContextWithHostBehavior>(SyncRegionContextWithHostBehavior.BehaviorKey);
    }

    /// <summary>
    /// Creates the <see cref="T:global::Prism.Modularity.IModuleCatalog" /> used by Prism.
    /// </summary>
    /// <returns></returns>
    /// <remarks>
    /// The base implementation returns a new <see cref="AggregateModuleCatalog"/>.
    /// </remarks>
    protected override IModuleCatalog CreateModuleCatalog() => new AggregateModuleCatalog();

    /// <summary>
    /// Registers the modules in the container.
    /// </summary>
    /// <param name="moduleCatalog">The <see cref="global::Prism.Modularity.IModuleCatalog" /> that will be used to initialize the container.</param>
    /// <remarks>
    /// This is the default method used by our implementation to build the region modules catalog.
    /// </remarks>
    protected override void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
    {
        // Resolving the service here forces it to be created before any module catalog is built.
        // The result is discarded.
        Container.Resolve<IApplicationService>();

        // This cast relies on CreateModuleCatalog returning an AggregateModuleCatalog. Any
        // override must keep that type.
        var agregateCatalog = (AggregateModuleCatalog)moduleCatalog;

        var exeFolder = GetModuleFolders();

        foreach (var dir in exeFolder)
        {
            // Folders that do not exist are skipped, so an empty or absent folder gives no catalog
            // and raises no error.
            if (System.IO.Directory.Exists(dir))
            {
                agregateCatalog.Catalogs.Add(new global::Prism.Modularity.DirectoryModuleCatalog() { ModulePath = dir });
            }
        }
    }

    /// <summary>
    /// Raises the <see cref="E:System.Windows.Application.SessionEnding" /> event.
    /// </summary>
    /// <param name="e">A <see cref="T:System.Windows.SessionEndingCancelEventArgs" /> that contains the event data.</param>
    protected override void OnSessionEnding(SessionEndingCancelEventArgs e)
    {
        base.OnSessionEnding(e);

        if (e.Cancel)
        {
            return;
        }

        if (MainWindow is not null)
        {
            // Closing can be cancelled by the window. The session end is refused while MainWindow
            // is still set afterwards.
            MainWindow.Close();
            e.Cancel = MainWindow is not null;
        }
    }

    /// <summary>
    /// Raises the <see cref="E:System.Windows.Application.Exit" /> event.
    /// </summary>
    /// <param name="e">An <see cref="T:System.Windows.ExitEventArgs" /> that contains the event data.</param>
    protected override void OnExit(ExitEventArgs e)
    {
        // The mutex is released before base exit handling, so a new copy can start as soon as
        // possible.
        ReleaseInstance();

        base.OnExit(e);
    }

    /// <summary>
    /// Initializes the modules.
    /// </summary>
    protected override void InitializeModules()
    {
        var moduleManager = Container.Resolve<IModuleManager>();
        // Both handlers are subscribed before base initialization, so events from the first module
        // load are caught.
        moduleManager.ModuleDownloadProgressChanged += ModuleManager_ModuleDownloadProgressChanged;
        moduleManager.LoadModuleCompleted += ModuleManager_LoadModuleCompleted;

        base.InitializeModules();
    }

    /// <summary>
    /// Called when [module loading].
    /// </summary>
    /// <param name="moduleInfo">The module information.</param>
    protected virtual void OnModuleLoading(IModuleInfo moduleInfo) { }

    /// <summary>
    /// Called when [module loaded].
    /// </summary>
    /// <param name="moduleInfo">The module information.</param>
    protected virtual void OnModuleLoaded(IModuleInfo moduleInfo) { }

    /// <summary>
    /// Called when [dispatcher unhandled exception].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="DispatcherUnhandledExceptionEventArgs"/> instance containing the event data.</param>
    protected virtual void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e) { }

    /// <summary>
    /// Called when [application unhandled exception].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="UnhandledExceptionEventArgs"/> instance containing the event data.</param>
    protected virtual void OnAppUnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        // The mutex is released on a fatal error so that a restarted copy is not treated as a
        // duplicate.
        ReleaseInstance();
    }

    /// <summary>
    /// Messages broadcasting handler.
    /// </summary>
    /// <param name="hwnd">The HWND.</param>
    /// <param name="msg">The MSG.</param>
    /// <param name="wParam">The w parameter.</param>
    /// <param name="lParam">The l parameter.</param>
    /// <param name="handled">if set to <c>true</c> [handled].</param>
    /// <returns>IntPtr.</returns>
    private IntPtr MessageHandler(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
        // Messages from other copies arrive by broadcast, so every top-level window receives them.
        // Only this registered id is handled.
        if (msg == s_msgBroadcastActivate)
        {
            if (MainWindow is not null)
            {
                if (MainWindow.WindowState == WindowState.Minimized)
                {
                    // A minimized window comes back maximized, not in its previous state.
                    MainWindow.WindowState = WindowState.Maximized;
                }

                MainWindow.Activate();
            }

            handled = true;
        }

        // Zero is returned for every message. Only the handled flag tells others whether the
        // message was used.
        return IntPtr.Zero;
    }

    /// <summary>
    /// Handles the ModuleDownloadProgressChanged event of the ModuleManager control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="global::Prism.Modularity.ModuleDownloadProgressChangedEventArgs"/> instance containing the event data.</param>
    private void ModuleManager_ModuleDownloadProgressChanged(object sender, global::Prism.Modularity.ModuleDownloadProgressChangedEventArgs e)
    {
        OnModuleLoading(e.ModuleInfo);
    }

    /// <summary>
    /// Handles the LoadModuleCompleted event of the ModuleManager control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="global::Prism.Modularity.LoadModuleCompletedEventArgs"/> instance containing the event data.</param>
    private void ModuleManager_LoadModuleCompleted(object sender, global::Prism.Modularity.LoadModuleCompletedEventArgs e)
    {
        if (e.Error is not null)
        {
            // Initialization failures are marked as handled but not recorded. Only download and
            // load errors reach LoadErrors.
            if (e.Error is not global::Prism.Modularity.ModuleInitializeException)
            {
                m_loadErrors.Add(new ModuleLoadErrorInfo(e));
            }
            // Marking the error as handled stops Prism from throwing, so one bad module does not
            // stop the rest.
            e.IsErrorHandled = true;
        }
        else
        {
            OnModuleLoaded(e.ModuleInfo);
        }
    }

    /// <summary>
    /// Releases application instance
    /// </summary>
    private static void ReleaseInstance()
    {
        if (s_instanceMutex is not null)
        {
            s_instanceMutex.Dispose();
            s_instanceMutex = null;
        }
    }

    /// <summary>
    /// Process application command line.
    /// </summary>
    /// <param name="e">The <see cref="StartupEventArgs"/> instance containing the event data.</param>
    /// <remarks>
    /// Called when the application's presentation is fully loaded. This methods is useful to decide to show or not some dialogs at startup.
    /// </remarks>
    protected virtual void ProcessCommandLine(StartupEventArgs e) { }
}
