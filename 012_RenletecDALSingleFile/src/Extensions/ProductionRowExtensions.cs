using System;
using System.IO;

using Renletec.DAL.SingleFile.Dataset;

namespace Renletec.DAL.SingleFile.Extensions
{
    internal static class ProductionRowExtensions
    {
        public static ProductionItem ReadItem(this FileModel.ProductionTableRow row)
        {
            using (Stream stream = new MemoryStream(row.xmlObject))
            {
                return ProductionEntity.ReadXmlAsProductionItem(stream);
            }
        }

        /// <summary>
        /// Reads the stored production, applies the change as a modification by this station and
        /// stores it back; callers hold the production table's lock.
        /// </summary>
        public static void UpdateProduction(this FileModel.ProductionTableRow row, string stationID, Action<ProductionEntity> change)
        {
            ProductionEntity production = InstanceOf<ProductionEntity>.Create();
            using (MemoryStream stream = new MemoryStream(row.xmlObject))
            {
                production.ReadXml(stream);
            }
            change(production);
            production.UpdateCreationInfo(stationID);
            using (MemoryStream stream = new MemoryStream())
            {
                production.WriteXml().Save(stream);
                row.xmlObject = stream.ToArray();
            }
        }
    }
}
