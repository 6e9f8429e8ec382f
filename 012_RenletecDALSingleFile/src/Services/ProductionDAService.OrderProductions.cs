using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Renletec.DAL.SingleFile.Services
{
    using Renletec.Common.Data;
    using Renletec.DAL.SingleFile.Dataset;
    using Renletec.DAL.SingleFile.Extensions;

    public partial class ProductionDAService
    {
        /// <summary>
        /// The productions of the order as they are now, sorted as asked.
        /// </summary>
        public IItemsProvider<ProductionItem> LoadOrderProductions(Guid uidOrder, IEnumerable<SortDescription> sortDescription)
        {
            if (uidOrder == Guid.Empty) { throw new ArgumentException("uidOrder"); }

            FileModel dataset = GetDatasetModel();
            lock (dataset.ProductionTable)
            {
                return new ListItemsProvider<ProductionItem>(dataset.ProductionTable
                    .Where(row => row.uidOrder == uidOrder)
                    .Select(row => row.ReadItem())
                    .Sort(sortDescription)
                    .ToList());
            }
        }

        /// <summary>
        /// This store keeps no tracking of the actions run on a production.
        /// </summary>
        public IItemsProvider<ProductionTrackingItem> LoadProductionTracking(Guid uidProduction)
        {
            return kEmptyTrackings;
        }

        /// <summary>
        /// Stores priority 1 for high and 0 otherwise, as StartProduction does. An unknown Uid
        /// throws.
        /// </summary>
        public void ChangePriority(Guid uidProduction, bool hightPriority)
        {
            if (uidProduction == Guid.Empty) { throw new ArgumentException("Invalid production UID"); }

            FileModel dataset = GetDatasetModel();
            lock (dataset.ProductionTable)
            {
                FileModel.ProductionTableRow row = dataset.ProductionTable.FindByuidProduction(uidProduction);
                if (row == null) { throw new EntityNotFoundException<ProductionEntity>(uidProduction, EntityAction.Save); }

                row.UpdateProduction(GetStationID(), production => production.Priority = hightPriority ? 1 : 0);
            }
        }
    }
}
