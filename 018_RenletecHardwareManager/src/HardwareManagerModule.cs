/*
 * Plugs the hardware manager service into the Prism/DryIoc application lifecycle. One singleton is
 * registered under both IHardwareManager and its own type, and it is handed the module's
 * Container. At startup the service is initialized and the two device scopes are registered. At
 * shutdown it is shut down before the base module shuts down.
 */
using DryIoc;
using Renletec.Common.Prism;
using Renletec.Common.Prism.Modularity;
using Renletec.Services;
using Prism.DryIoc;
using Prism.Ioc;
using Prism.Modularity;

namespace Renletec.HardwareManager
{
	[Module(ModuleName = "Hardware manager", OnDemand = false)]
	public class HardwareManagerModule : RenletecModule
	{
		public HardwareManagerModule()
		{
		}

		public override void RegisterTypes(IContainerRegistry containerRegistry)
		{
			base.RegisterTypes(containerRegistry);
			// Registering both service types together makes them resolve to one shared instance,
			// so IHardwareManager consumers see the same pools this module drives.
			containerRegistry.RegisterManySingleton<HardwareManagerService>(new[] { typeof(IHardwareManager), typeof(HardwareManagerService) });
			// The initializer runs on resolution and assigns Container, which
			// SynchronizeDevicePool needs in order to resolve the view model factories.
			containerRegistry.GetContainer().RegisterInitializer<HardwareManagerService>((service, resolver) =>
			{
				service.Container = Container;
			});
		}

		protected override void OnApplicationStartup()
		{
			base.OnApplicationStartup();
			HardwareManagerService hwMan = Container.Resolve<HardwareManagerService>();
			hwMan.Initialize();
			//	Register scopes
			hwMan.RegisterScope("RT_Camera2D");
			hwMan.RegisterScope("RT_Scaner2D");
		}
		protected override void OnApplicationShutdown()
		{
			HardwareManagerService hwMan = Container.Resolve<HardwareManagerService>();
			hwMan.Shutdown();
			// Shutdown runs before base shutdown, so the device view models are disposed while the
			// module is still alive.
			base.OnApplicationShutdown();
		}
	}
}
