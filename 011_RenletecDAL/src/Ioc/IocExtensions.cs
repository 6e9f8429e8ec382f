/*
 * Registers the data layer's services with the Prism container, going through to the DryIoc
 * container for a post-resolution initializer, an optional constructor dependency and a keyed
 * registration.
 */
using Renletec.Common.Params;
using Renletec.Common.Prism.Modularity;
using Renletec.DAL.Models;
using Renletec.DAL.Services;
using Prism.DryIoc;
using Prism.Ioc;

namespace Renletec.DAL.Ioc
{
	public static class IocExtensions
	{
		public static void RegisterTypes(IContainerRegistry containerRegistry)
		{
			// Every resolved ObservableViewModel gets InitInstance called after construction.
			containerRegistry.GetContainer().RegisterInitializer<ObservableViewModel>((viewModel, resolver) =>
			{
				viewModel.InitInstance();
			});

			containerRegistry.RegisterSingleton<ListManager>();
			containerRegistry.RegisterSingleton<WorkflowManager>();

			// ContextManager still resolves when no IAttachmentDAService is registered; that
			// parameter then receives its default, null.
			containerRegistry.GetContainer().Register<ContextManager>(
				DryIoc.Reuse.Singleton,
				made: DryIoc.Parameters.Of.Type<IAttachmentDAService>(ifUnresolved: DryIoc.IfUnresolved.ReturnDefault));

			// The program's own exchange file: the one writer, and among the format modules'
			// readers the one resolved by its URI.
			containerRegistry.GetContainer().Register(typeof(IExchangeFormatWriter), typeof(NativeExchangeFormat), DryIoc.Reuse.Singleton);
			containerRegistry.GetContainer().Register(typeof(IExchangeFormatReader), typeof(NativeExchangeFormat), DryIoc.Reuse.Singleton, serviceKey: NativeExchangeFormat.kUri);

			var productID = containerRegistry.GetProductID();
			// GeoLocationManager is registered only for this one product ID.
			if (productID == Renletec.Common.Params.Products.Guids.Taltefen)
			{
				containerRegistry.RegisterSingleton<GeoLocationManager>();
			}
		}
	}
}
