/*
 * Implements the client, order and production data-access interfaces over objects already held in
 * memory, and adds a workflow listener that writes client details into production parameters. The
 * client and order proxies each wrap one entity, answer only for its uid, and map it into the
 * caller's entity on Load. The production proxy forwards loads to a real service after translating
 * uids through a map that callers fill via UidMap. In all three proxies the transaction methods
 * are empty and IsRunning reports true. For PCC workflows, WorkflowListener reads settings to
 * decide whether and how to format the client name, then writes it with the Extras text into the
 * required-parameters XML.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using System.Data;

using Renletec.Common.Data;
using Renletec.Common.Xml;
using Renletec.DAL;
using Renletec.DAL.Services;
using Renletec.Module.MC.Client.Utility;

namespace Renletec.Module.MC.Client.Services
{
    #region class ClientDAServiceProxy

    /// <summary>
    /// Serves the single ClientEntity given to the constructor; Load and Exists recognise only that
    /// entity's Uid.
    /// </summary>
    internal class ClientDAServiceProxy : IClientDAService
    {
        #region private data

        private ClientEntity m_client;

        #endregion

        #region ctors

        public ClientDAServiceProxy(ClientEntity client)
        {
            m_client = client;
        }

        #endregion

        #region IClientDAService Members

        public void Load(Guid uidClient, ClientEntity client)
        {
            if (client == null) {
                throw new ArgumentNullException("client");
            }

            // Any other uid raises EntityException for the Load action, so only the wrapped client
            // can be loaded.
            if (uidClient != m_client.Uid) {
                throw new EntityException<ClientEntity>(uidClient, EntityAction.Load);
            }

            BLToolkit.Mapping.Map.ObjectToObject(m_client, client);
            // Address and CreationInfo are mapped in their own calls into the target's existing
            // nested objects, alongside the top-level mapping above.
            BLToolkit.Mapping.Map.ObjectToObject(m_client.Address, client.Address);
            BLToolkit.Mapping.Map.ObjectToObject(m_client.CreationInfo, client.CreationInfo);
        }

        public bool LoadPhoto(Guid uidClient, Stream photo)
        {
            // False means nothing was written to the photo stream.
            return false;
        }

        public void Save(ClientEntity client)
        {
            throw new NotImplementedException();
        }

        public bool Delete(Guid uidClient)
        {
            throw new NotImplementedException();
        }

        public void Merge(Guid uidSource, Guid uidTarget)
        {
            throw new NotImplementedException();
        }

        public Guid Copy(Guid uidSource, string copySuffix)
        {
            throw new NotImplementedException();
        }

        public bool Exists(Guid uidClient)
        {
            return uidClient == m_client.Uid;
        }

        public CreationInfo LoadCreationInfo(Guid uidClient)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IServiceBase, ITransactionManager Members

        /// <summary>
        /// The transaction methods below are empty, so begin, commit and rollback have no effect on
        /// the wrapped client.
        /// </summary>
        public bool IsRunning
        {
            get { return true; }
        }

        public void BeginTransaction()
        {}

        public void BeginTransaction(IsolationLevel isolationLevel)
        {}

        public void CommitTransaction()
        {}

        public void RollbackTransaction()
        {}

        #endregion
    }

    #endregion

    #region class OrderDAServiceProxy

    /// <summary>
    /// Serves the single OrderEntity given to the constructor; Load and Exists recognise only that
    /// order's Uid.
    /// </summary>
    internal class OrderDAServiceProxy : IOrderDAService
    {
        #region private data

        private OrderEntity m_order;

        #endregion

        #region ctors

        public OrderDAServiceProxy(OrderEntity order)
        {
            m_order = order;
        }

        #endregion

        #region IOrderDAService Members

        public IItemsProvider<OrderItem> EmptyClientOrders
        {
            get { throw new NotImplementedException(); }
        }

        public IItemsProvider<OrderItem> LoadClientOrders(Guid uidClient, IEnumerable<SortDescription> sortDescription)
        {
            throw new NotImplementedException();
        }

        public void Load(Guid uidOrder, OrderEntity order)
        {
            if (order == null) {
                throw new ArgumentNullException("order");
            }

            if (uidOrder != m_order.Uid) {
                // Unlike the client proxy, a uid mismatch here raises EntityNotFoundException.
                throw new EntityNotFoundException<OrderEntity>(uidOrder, EntityAction.Load);
            }

            BLToolkit.Mapping.Map.ObjectToObject(m_order, order);
            // CreationInfo and DeliveryAddress are mapped separately into the target order's own
            // nested objects.
            BLToolkit.Mapping.Map.ObjectToObject(m_order.CreationInfo, order.CreationInfo);
            BLToolkit.Mapping.Map.ObjectToObject(m_order.DeliveryAddress, order.DeliveryAddress);
        }

        public bool LoadGeometry(Guid uidOrder, Stream geometry)
        {
            // False means no geometry data was written to the stream; LoadModel below behaves the
            // same for the model.
            return false;
        }

        public bool LoadModel(Guid uidOrder, Stream model)
        {
            return false;
        }

        public void Save(OrderEntity order, Stream geometry, Stream model)
        {
            throw new NotImplementedException();
        }

        public void SaveModel(OrderEntity order, Stream geometry, Stream model)
        {
            throw new NotImplementedException();
        }

        public bool Delete(Guid uidOrder)
        {
            throw new NotImplementedException();
        }

        public Guid Copy(Guid uidSource, CopyOrderFlags flags, string copySuffix)
        {
            throw new NotImplementedException();
        }

        public bool Exists(Guid uidOrder)
        {
            return m_order.Uid == uidOrder;
        }

        public CreationInfo LoadCreationInfo(Guid uidOrder)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IServiceBase, ITransactionManager Members

        public bool IsRunning
        {
            get { return true; }
        }

        public void BeginTransaction()
        {}

        public void BeginTransaction(IsolationLevel isolationLevel)
        {}

        public void CommitTransaction()
        {}

        public void RollbackTransaction()
        {}

        #endregion
    }

    #endregion

    #region class ProductionDAServiceProxy

    /// <summary>
    /// Presents productions of a target service under uids of its own and attaches each loaded
    /// production to the wrapped order.
    /// </summary>
    internal class ProductionDAServiceProxy : IProductionDAService
    {
        #region private data

        // Target DA service
        private readonly IProductionDAService m_serivce;

        // source order entity
        private readonly OrderEntity m_order;

        /// <summary>
        /// Keys are the uids callers use with this proxy, and values are the matching uids in
        /// m_serivce. No member here adds entries, so callers fill the map through UidMap before
        /// loading.
        /// </summary>
        private readonly Dictionary<Guid, Guid> m_uidMap = new Dictionary<Guid, Guid>();

        #endregion

        #region ctors

        public ProductionDAServiceProxy(IProductionDAService service, OrderEntity order)
        {
            m_serivce = service;
            m_order = order;
        }

        #endregion

        #region public methods

        public IDictionary<Guid, Guid> UidMap
        {
            get { return m_uidMap; }
        }

        public IProductionDAService DAService
        {
            get { return m_serivce; }
        }

        #endregion

        #region IProductionDAService Members

        public IItemsProvider<ProductionItem> EmptyOrderProductions
        {
            get { throw new NotImplementedException(); }
        }

        public IItemsProvider<ProductionTrackingItem> EmptyProductionTracking
        {
            get { throw new NotImplementedException(); }
        }

        public IItemsProvider<ProductionItem> LoadOrderProductions(Guid uidOrder, IEnumerable<SortDescription> sortDescription)
        {
            throw new NotImplementedException();
        }

        public IItemsProvider<ProductionTrackingItem> LoadProductionTracking(Guid uidProduction)
        {
            throw new NotImplementedException();
        }

        public void Load(Guid uidProduction, ProductionEntity production)
        {
            Guid uidSrtProd;
            // A uid missing from the map raises EntityNotFoundException instead of reaching the
            // target service.
            if (!m_uidMap.TryGetValue(uidProduction, out uidSrtProd)) {
                throw new EntityNotFoundException<ProductionEntity>(uidProduction, EntityAction.Load);
            }

            m_serivce.Load(uidSrtProd, production);

            // These assignments must follow the target Load, which would otherwise overwrite them.
            // Example: with the map holding A→B, Load(A) fills the entity from B, then sets its
            // Uid back to A, takes SourceId from the wrapped order and moves it to that order.
            production.Uid = uidProduction;
            production.SourceId = m_order.SourceId;
            production.ChangeOrder(m_order);
        }

        public bool LoadMillMesh(Guid uidProduction, Stream millMesh)
        {
            Guid uidSrtProd;
            // Unlike Load, an unmapped uid returns false here rather than throwing.
            if (!m_uidMap.TryGetValue(uidProduction, out uidSrtProd)) {
                return false;
            }

            return m_serivce.LoadMillMesh(uidSrtProd, millMesh);
        }

        public bool Exists(Guid uidProduction)
        {
            // Existence is answered from the map alone, without asking the target service.
            return m_uidMap.ContainsKey(uidProduction);
        }

        public void ChangePriority(Guid uidProduction, bool hightPriority)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IServiceBase, ITransactionManager Members

        public bool IsRunning
        {
            get { return true; }
        }

        public void BeginTransaction()
        {}

        public void BeginTransaction(IsolationLevel isolationLevel)
        {}

        public void CommitTransaction()
        {}

        public void RollbackTransaction()
        {}

        #endregion
    }

    #endregion

    /// <summary>
    /// Before a production starts, adds the client's name and id to the required-parameters XML
    /// when settings ask for a client name.
    /// </summary>
    public class WorkflowListener : IWorkflowListener
    {
        #region private data
        
        private readonly Renletec.Common.Prism.Services.ISettingsManager m_settingsManager;

        private readonly Renletec.Infrastructure.Converters.ClientNameConverter m_nameConverter =
            new Renletec.Infrastructure.Converters.ClientNameConverter();

        /// <summary>
        /// A single settings object is reloaded on every StartProduction call, so setting changes
        /// apply to later productions.
        /// </summary>
        private readonly MCClientSettings m_settings = InstanceOf<MCClientSettings>.Create();

        private readonly Renletec.DAL.Models.ContextManager m_ctxManager;

        #endregion

        #region public ctors

        public WorkflowListener(
            Renletec.DAL.Models.ContextManager ctxManager,
            Renletec.Common.Prism.Services.ISettingsManager settingsManager)
        {
            m_ctxManager = ctxManager;
            m_settingsManager = settingsManager;

            // Defaults to name-or-company with "NA" as the fallback; ConfigureNameConverter may
            // switch Format on each call.
            m_nameConverter.Format = Infrastructure.Converters.ClientNameFormat.NameOrCompany;
            m_nameConverter.AppendFallbackOnNew = false;
            m_nameConverter.FallbackValue = "NA";
        }

        #endregion

        #region IWorkflowListener Members

        public void StartProduction(Workflow workflow, OrderEntity order, System.Xml.XmlDocument xmlRequiredParams)
        {
            // Non-PCC workflows, a ClientNameMode of None, or a failure while loading settings all
            // leave the XML untouched.
            if (!workflow.IsPCCWorkflow() || !ConfigureNameConverter()) {
                return;
            }

            var client = GetClient(order.UidClient);

            // The Extras element under the document root holds earlier text, which is kept below
            // the client-name line.
            var nodeExtras = xmlRequiredParams.DocumentElement.SelectSingleNode("Extras");
            string extrasText = nodeExtras.ReadString(string.Empty);

            var cltName = m_nameConverter.Convert(client, typeof(string), null, System.Globalization.CultureInfo.CurrentUICulture) as string;

            // Example: with the name Smith and earlier extras "rush", the result is the formatted
            // name text, a line break, then "rush" followed by a trailing line break.
            var sbExtras = new System.Text.StringBuilder();
            sbExtras.AppendFormat(Resources.Formats.ID_FMT_PRODUCTION_CLIENTNAME, cltName);

            if (!string.IsNullOrWhiteSpace(extrasText)) {
                sbExtras.AppendLine();
                sbExtras.AppendLine(extrasText);
            }

            // Extras is created when absent, and its text is then replaced by the combined string.
            if (nodeExtras == null) {
                nodeExtras = xmlRequiredParams.DocumentElement.AddElement("Extras");
            }
            nodeExtras.WriteString(sbExtras.ToString());

            // Required fields customization (use above Extras node for ClientName component)
            var nodeClientName = xmlRequiredParams.DocumentElement.AddElement("ClientName");
            // ClientName receives the same combined text as Extras, not the bare name.
            nodeClientName.WriteString(sbExtras.ToString());

            var nodeClientId = xmlRequiredParams.DocumentElement.AddElement("ClientID");
            // ClientID carries the client's Id as a string.
            nodeClientId.WriteString(client.Id);
        }
        #endregion

        /// <summary>
        /// Reuses the context's current client when the uid matches; otherwise it creates a new
        /// entity and loads it through the context's client service.
        /// </summary>
        private ClientEntity GetClient(Guid uidClient)
        {
            if (uidClient == m_ctxManager.UidClient) {
                return m_ctxManager.Client;
            }

            var client = InstanceOf<ClientEntity>.Create();
            m_ctxManager.ClientDAService.Load(uidClient, client);
            return client;
        }

        /// <summary>
        /// Reloads settings, then maps ClientNameMode to the converter format: Full gives FullName,
        /// and any other mode except None gives NameOrCompany. Returns false for None.
        /// </summary>
        private bool ConfigureNameConverter()
        {
            try {
                m_settings.Load(m_settingsManager);
                if (m_settings.ClientNameMode == ClientNameMode.None) {
                    return false;
                }

                m_nameConverter.Format = m_settings.ClientNameMode == ClientNameMode.Full
                    ? Renletec.Infrastructure.Converters.ClientNameFormat.FullName
                    : Renletec.Infrastructure.Converters.ClientNameFormat.NameOrCompany;

                return true;
            }
            catch (Exception) {
                return false;
            }
        }
    }
}
