/*
 * Describes an exchange import source through a fixed URI, a display name and sets of actions and
 * options to turn off. CreateContext builds an ExchangeContext from whichever data-access services
 * the container has registered and sets it to use the legacy reader.
 */
using System;
using Renletec.DAL.Services;
using Prism.Ioc;

namespace Renletec.DxFormat.Brarivan
{
    public class OWImportExtension : IExchangeImportExtension
    {
        public string Uri { get { return "fifext://import/brarivan"; } }
        public string DisplayName { get { return "OrthoWin"; } }
        public ResolutionFlags DisableActions
        {
            get
            {
                // The flags combine with bitwise OR, so four resolution actions are disabled
                // together.
                return ResolutionFlags.SaveClients | ResolutionFlags.UpdateClients |
                    ResolutionFlags.DeleteMeasurements | ResolutionFlags.DeleteOrders;
            }
        }
        public ExchangeOptions DisableOptions { get { return ExchangeOptions.SaveTechnician | ExchangeOptions.SaveProduction; } }
        /// <summary>
        /// Set by the module's registration delegate; it must be assigned before CreateContext
        /// runs.
        /// </summary>
        internal IContainerProvider Container { get; set; }

        /// <summary>
        /// Each service is null in the context when the container has no registration for it.
        /// </summary>
        public ExchangeContext CreateContext()
        {
            return new ExchangeContext
            {
                ClientDAService = Container.IsRegistered<IClientDAService>() ? Container.Resolve<IClientDAService>() : null,
                OrderDAService = Container.IsRegistered<IOrderDAService>() ? Container.Resolve<IOrderDAService>() : null,
                ProductionDAService = Container.IsRegistered<IProductionDAService>() ? Container.Resolve<IProductionDAService>() : null,
                MeasurementDAService = Container.IsRegistered<IMeasurementDAService>() ? Container.Resolve<IMeasurementDAService>() : null,
                AttachmentDAService = Container.IsRegistered<IAttachmentDAService>() ? Container.Resolve<IAttachmentDAService>() : null,
                ExchangeDAService = Container.IsRegistered<IExchangeDAService3>() ? Container.Resolve<IExchangeDAService3>() : null,
                SearchService = Container.IsRegistered<ISearchService2>() ? Container.Resolve<ISearchService2>() : null,
                UseLegacyReader = true
            };
        }

        /// <summary>
        /// Ignores the incoming options and always returns None.
        /// </summary>
        public ExchangeOptions OverrideOptions(ExchangeOptions options)
        {
            return ExchangeOptions.None;
        }

        /// <summary>
        /// Leaves the passed actions unchanged.
        /// </summary>
        public void OverrideActions(ExchangeConflictActions actions)
        {
        }
    }
}
