/*
 * Extends the module base so that, once an application service has been resolved, the module also
 * loads its resources. If a zone navigation service is registered, the module stores it and calls
 * InitializeNavigation.
 */
namespace Renletec.Common.Prism;

using global::Prism.Ioc;
using Renletec.Common.Prism.Services;

public abstract class RenletecInteractiveModule : RenletecModule
{
    protected RenletecInteractiveModule()
    { }

    public IZoneNavigationService NavigationService { get; private set; } = default!;

    protected virtual void InitializeNavigation() { }

    /// <inheritdoc />
    protected override void InitializeApplication()
    {
        // Runs first so the startup and shutdown commands are registered before resources and
        // navigation are set up.
        base.InitializeApplication();

        if (Container.IsRegistered<IResourceLoaderService>())
        {
            Container.Resolve<IResourceLoaderService>().LoadResources(this);
        }

        if (Container.IsRegistered<IZoneNavigationService>())
        {
            NavigationService = Container.Resolve<IZoneNavigationService>();
            InitializeNavigation();
        }
        else
        {
            NavigationService = default!;
        }
    }
}
