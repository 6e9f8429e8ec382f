using BLToolkit.Mapping;
using Renletec.Common.Params;
using Renletec.DAL;
using Renletec.DAL.Extensions;
using Renletec.DAL.Services;
using Renletec.DAL.Xml;
using Renletec.Infrastructure.Converters;
using Renletec.MC.Common;
using Renletec.Module.MC.Client.Converters;
using Renletec.Module.MC.Client.Resources;
using Renletec.Module.MC.Client.Services;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Renletec.Module.MC.Client.Utility
{
    /// <summary>
    /// Defines an auxiliar class that provides varios exportation services.
    /// </summary>
    class ExportHelper
    {
        #region Constants

        /// <summary>
        /// This action is executed for each selected pair to move it on before export.
        /// </summary>
        private static readonly WorkflowAction kSendAction = new WorkflowAction(7);

        #endregion

        #region Fields

        private readonly MillCenterRegistration m_regInfo;
        private readonly OrderEntity m_order;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of <see cref="ExportHelper"/> class.
        /// </summary>
        /// <param name="regInfo">Registration settings setup.</param>
        /// <param name="clientWorkflow">PCC or PCS </param>
        public ExportHelper(MillCenterRegistration regInfo, Workflow clientWorkflow)
        {
            ClientWorkflow = clientWorkflow;
            m_regInfo = regInfo;

            // Remote order entity.
            m_order = InstanceOf<OrderEntity>.Create();
            // The order is created under the subscriber with a fresh uid, and its Id is derived
            // after SourceId is set, because CreateId comes after that assignment.
            m_order.InitNew(m_regInfo.Subscriber.Uid);

            m_order.Uid = Guid.NewGuid();
            m_order.SourceId = m_regInfo.Subscriber.SourceId;
            m_order.Id = m_order.CreateId();
            m_order.CreationInfo.SetCreation(m_regInfo.Subscriber.Id, "NA");
            if (ClientWorkflow.Uid == DatabaseParams.MillCenterClientWF)
                m_order.Kind = Strings.ID_MCORDER_KIND_MILL;
            else if (ClientWorkflow.Uid == DatabaseParams.PrintCenterClientWF)
                m_order.Kind = Strings.ID_MCORDER_KIND_PRINT;
            else
                m_order.Kind = Strings.ID_MCORDER_KIND;
            // Delivery address = customer's.
            Map.ObjectToObject(m_regInfo.Subscriber.Address, m_order.DeliveryAddress);
            // The delivery address is copied from the subscriber and then overrides only the
            // company name with the center-formatted client name.
            m_order.DeliveryAddress.CompanyName = (string)new ClientNameConverter { Format = ClientNameFormat.Center }.Convert(m_regInfo.Subscriber, typeof(string), null, CultureInfo.CurrentCulture);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the order being exported.
        /// </summary>
        public OrderEntity Order => m_order;

        /// <summary>
        /// Gets the client workflow used for the export.
        /// </summary>
        public Workflow ClientWorkflow { get; private set; }

        /// <summary>
        /// Gets or sets the service that handles retrieval of data to be exchanged.
        /// </summary>
        public IProductionDAService ProductionDAService { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Creates a valid exchange context filled in with current data settings.
        /// </summary>
        /// <param name="dataSet">The data-exchanged identifiers.</param>
        /// <returns>Returns an instance of <see cref="ExportContext"/> class.</returns>
        public ExportContext CreateExportContext(IEnumerable<ExchangeDataLocator> dataSet)
        {
            // Production entity DA proxy
            ProductionDAServiceProxy productionDA = new ProductionDAServiceProxy(ProductionDAService, m_order);

            // MILL meta-information
            ExchangeMetaData metadata = new ExchangeMetaData
            {
                CreationDate = DateTime.Now,
                Machine = "NA",
                User = m_regInfo.Subscriber.Id,
                SourceId = m_regInfo.Subscriber.SourceId,
                ImportExtension = MillCenterConstants.kImportExtensionUri
            };

            // UidMap is shared with the production proxy, so the new-to-original uids that
            // BeginExport adds are visible to the proxy.
            return new ExportContext
            {
                ClientDAService = new ClientDAServiceProxy(m_regInfo.Subscriber),
                OrderDAService = new OrderDAServiceProxy(m_order),
                ProductionDAService = productionDA,
                Data = dataSet,
                Metadata = metadata,
                UidMap = productionDA.UidMap
            };
        }

        /// <summary>
        /// Starts an operation for data gathering.
        /// </summary>
        /// <param name="ctx">The current export context.</param>
        /// <returns>Returns <see langword="true"/> on data gathering success; otherwise returns <see langword="false"/>.</returns>
        public bool BeginExport(ExportContext ctx)
        {
            // Required to allow subsequent calls sharing this transactional context.
            ProductionDAService.BeginTransaction(IsolationLevel.ReadUncommitted);
            ClientWorkflow.WorkflowDAService.BeginTransaction(); // Contextual workflow DA begins a new transaction.

            // Required to determine where does the flowing pairs (the new version) come from.
            string trackInfo = ProductionTrackInfoParser.CreateString(new MillCenterSendTrackInfo(m_regInfo.MillCenter.CompanyName, m_order));

            List<ExchangeDataLocator> dataCtxtList = new List<ExchangeDataLocator>();

            // Adds the client and exported order as first items. These items define the export result container.
            dataCtxtList.Add(new ExchangeDataLocator { UidClient = m_regInfo.Subscriber.Uid });
            dataCtxtList.Add(new ExchangeDataLocator { UidClient = m_regInfo.Subscriber.Uid, UidOrder = m_order.Uid });
            foreach (ExchangeDataLocator dataItem in ctx.Data)
            {
                // Only locators with both an order and a production uid are pairs. Client-only or
                // order-only locators are skipped.
                if (dataItem.UidOrder.HasValue )//This means a pair.
                {
                    if (dataItem.UidProduction.HasValue)//This means a pair.
                    {
                        // Requires to execute process actions for re-registering.
                        if (ClientWorkflow.WorkflowDAService.TryExecuteAction(ClientWorkflow, dataItem.UidOrder.Value, dataItem.UidProduction.Value, kSendAction, trackInfo))
                        {
                            // Each exported pair gets a new uid. The map records new to original
                            // so the proxy can resolve it, and a pair whose action fails is left
                            // out.
                            Guid newUid = Guid.NewGuid();
                            ctx.UidMap.Add(newUid, dataItem.UidProduction.Value);
                            dataCtxtList.Add(new ExchangeDataLocator
                            {
                                UidClient = m_regInfo.Subscriber.Uid,
                                UidOrder = m_order.Uid,
                                UidProduction = newUid,
                                BlobSize = MillCenterConstants.kMillMeshSize,
                                IdEntity = dataItem.IdEntity
                            });
                        }
                    }
                }
            }

            // Disposes resources, if necessary.
            if (ctx.Data is IDisposable disposable)
                disposable.Dispose();

            // Exactly two entries means no pair passed, so the list is cleared and BeginExport
            // returns false. Empty statistics keep IsCanceled false.
            if (2 == dataCtxtList.Count)
            {
                // Cancel the entire operation if data set does not contain valid pairs.
                dataCtxtList.Clear();

                // Sets statistics.
                ctx.Statictics = new ExchangeStatistics();
                ctx.Statictics.Clear();

                ctx.Data = null;
            }
            else
            {
                ctx.Data = dataCtxtList;
                // The count excludes the client and order entries. For example, five entries give
                // three pairs.
                m_order.Pairs = dataCtxtList.Count - 2;

                // Sets export report.
                StringBuilder builder = new StringBuilder(m_order.ExtraInfo);
                // Existing extra info is kept, and a line break separates it from the appended
                // production list.
                if (builder.Length != 0)
                    builder.AppendLine();

                builder.AppendLine(Formats.ResourceManager.GetString("ID_FMT_PRODUCTION_LISTHDR", CultureInfo.CurrentCulture));
                CreateIdList(dataCtxtList, builder);

                m_order.ExtraInfo = builder.ToString();
            }

            // Returns true only when at least one pair was added, so the list was not cleared. The
            // caller must still call EndExport either way.
            return dataCtxtList.Count != 0;
        }

        /// <summary>
        /// Ends a export operation.
        /// </summary>
        /// <param name="success">Operation result.</param>
        public void EndExport(bool success)
        {
            // The workflow transaction is ended before the production transaction, the reverse of
            // the order in which they began.
            if (success)
            {
                ClientWorkflow.WorkflowDAService.CommitTransaction();
                ProductionDAService.CommitTransaction();
            }
            else
            {
                ClientWorkflow.WorkflowDAService.RollbackTransaction();
                ProductionDAService.RollbackTransaction();
            }
        }

        /// <summary>
        /// Creates a list of production identifiers.
        /// </summary>
        /// <param name="items">Data-exchange locators.</param>
        /// <returns>Returns a line separated list of production identifiers.</returns>
        public static string CreateIdList(IEnumerable<ExchangeDataLocator> items)
        {
            StringBuilder builder = new StringBuilder();
            CreateIdList(items, builder);

            return builder.ToString();
        }

        public static void CreateIdList(IEnumerable<ExchangeDataLocator> items, StringBuilder builder)
        {
            foreach (var it in items)
            {
                // Only production entries are listed. The client and order entries have no
                // production uid.
                if (it.UidProduction.HasValue)
                    builder.AppendLine(it.IdEntity);
            }
        }

        /// <summary>
        /// The prefix follows the same workflow-uid mapping as the order kind in the constructor.
        /// </summary>
        public string GetExportFilenamePrefix()
        {
            if (ClientWorkflow.Uid == DatabaseParams.MillCenterClientWF)
                return "MILL";
            else if (ClientWorkflow.Uid == DatabaseParams.PrintCenterClientWF)
                return "PRINT";
            else
                return "MC";
        }

        #endregion
    }
}
