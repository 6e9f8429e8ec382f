/*
 * Offers this store as an exchange import extension. It is built with the store's six service
 * interfaces and gives them out again, in a new ExchangeContext, on each CreateContext call. Its
 * Uri and DisplayName come from SEDataConstants. Options and conflict actions are left as the
 * caller passes them.
 */
using Renletec.DAL.Services;
using RalmeLor.Services;

namespace Renletec.DAL.SingleFile.Services
{
    /// <summary>
    /// The import extension the SE edition's data files name: they are imported whole into this
    /// store, through its own services.
    /// </summary>
    public sealed class RalmeLorImportExtension : IExchangeImportExtension
    {
        /// <summary>
        /// The services are kept as given, with no null check, and are only passed on through
        /// CreateContext.
        /// </summary>
        private readonly IClientDAService m_clients;
        private readonly IOrderDAService m_orders;
        private readonly IProductionDAService m_productions;
        private readonly IMeasurementDAService m_measurements;
        private readonly IExchangeDAService3 m_exchange;
        private readonly ISearchService2 m_search;

        public RalmeLorImportExtension(IClientDAService clients, IOrderDAService orders, IProductionDAService productions,
            IMeasurementDAService measurements, IExchangeDAService3 exchange, ISearchService2 search)
        {
            m_clients = clients;
            m_orders = orders;
            m_productions = productions;
            m_measurements = measurements;
            m_exchange = exchange;
            m_search = search;
        }

        /// <summary>
        /// DisplayName is the same source ID constant that SEDataConstants gives.
        /// </summary>
        public string Uri => SEDataConstants.kImportExtensionUri;
        public string DisplayName => SEDataConstants.kSourceID;
        /// <summary>
        /// DisableActions is the default ResolutionFlags value, and DisableOptions is
        /// ExchangeOptions.None.
        /// </summary>
        public ResolutionFlags DisableActions => default;
        public ExchangeOptions DisableOptions => ExchangeOptions.None;

        /// <summary>
        /// A new context over the store's services for each import.
        /// </summary>
        public ExchangeContext CreateContext()
        {
            // Each call builds a new context, so two imports share only the services themselves.
            return new ExchangeContext
            {
                ClientDAService = m_clients,
                OrderDAService = m_orders,
                ProductionDAService = m_productions,
                MeasurementDAService = m_measurements,
                ExchangeDAService = m_exchange,
                SearchService = m_search,
            };
        }

        /// <summary>
        /// Options pass through unchanged, and OverrideActions leaves the given actions as they
        /// are.
        /// </summary>
        public ExchangeOptions OverrideOptions(ExchangeOptions options) => options;

        public void OverrideActions(ExchangeConflictActions actions)
        {
        }
    }
}
