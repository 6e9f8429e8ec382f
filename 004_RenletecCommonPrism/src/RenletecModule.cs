namespace Renletec.Common.Prism;

using global::Prism;
using global::Prism.Ioc;
using global::Prism.Modularity;
using global::Prism.Events;
using global::Prism.Commands;
using Renletec.Common.Prism.Services;

/// <summary>
/// Class RenletecModule.
/// Implements the <see cref="IModule" />
/// </summary>
/// <seealso cref="IModule" />
public abstract class RenletecModule : IModule
{
    protected RenletecModule()
    {
        // By default, startup and shutdown handlers are dispatched on the UI thread.
        ApplicationEventsThreading = ThreadOption.UIThread;
    }

    /// <summary>
    /// Gets or sets the threading mode for Security related events and Commands attached to <see cref="IApplicationService"/>.
    /// </summary>
    /// <value>The application events threading.</value>
    protected ThreadOption ApplicationEventsThreading { get; set; }

    /// <summary>
    /// Service container at disposition after application is initialized.
    /// </summary>
    /// <value>The container.</value>
    protected IContainerProvider Container { get; private set; } = default!;

    public IApplicationService AppService { get; private set; } = default!;

    /// <summary>
    /// Registers the types.
    /// </summary>
    /// <param name="containerRegistry">The container registry.</param>
    public virtual void RegisterTypes(IContainerRegistry containerRegistry) { }

    /// <param name="containerProvider"></param>
    public void OnInitialized(IContainerProvider containerProvider)
    {
        Container = containerProvider;

        if (containerProvider.IsRegistered<IApplicationService>())
        {
            AppService = containerProvider.Resolve<IApplicationService>();
            // InitializeApplication runs only when the service exists. Without it, AppService
            // stays null and no startup or shutdown hooks are registered.
            InitializeApplication();
        }
        else
        {
            AppService = default!;
        }
    }

    /// <summary>
    /// Called when the application is starting
    /// </summary>
    protected virtual void OnApplicationStartup() { }

    /// <summary>
    /// Called when the application is shutting down.
    /// </summary>
    protected virtual void OnApplicationShutdown() { }

    /// <summary>
    /// Override the method to write some post initialization code at class concrete level.
    /// </summary>
    protected virtual void InitializeApplication()
    {
        // Handlers run in the order modules register them. This order is why commands are used
        // here instead of events.
        AppService.StartupCommand.RegisterCommand(new DelegateCommand(OnApplicationStartup));
        AppService.ShutdownCommand.RegisterCommand(new DelegateCommand(OnApplicationShutdown));
    }
}
