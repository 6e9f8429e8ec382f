/*
 * Gives read and delete access to production rows in the in-memory dataset, and returns shared
 * empty providers for production lists and tracking. Every table access holds the ProductionTable
 * lock. Each row carries the production entity XML, a separate XML document of required
 * parameters, and the path of a mill-mesh file on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Renletec.DAL.SingleFile.Services
{
    using Renletec.Common.Data;
    using Renletec.Common.Utility;
    using Renletec.Common.Xml;
    using Renletec.DAL.Services;
    using Renletec.DAL.SingleFile.Dataset;
    using Renletec.DAL.SingleFile.Utility;
    using RalmeLor.Services;
    using Prism.Events;

    public partial class ProductionDAService : DAServiceBase, IProductionDAService, IProductionDAExtensions
    {
        #region Constructor

        public ProductionDAService(DatasetManager manager, IEventAggregator eventAggregator)
            : base(manager, eventAggregator)
        { /* Nothing */ }

        #endregion

        #region Provider of Order Productions

        /// <summary>
        /// Static stub returned to every caller.
        /// </summary>
        public IItemsProvider<ProductionItem> EmptyOrderProductions => kEmptyProductions;

        private static readonly ItemProviderStub<ProductionItem> kEmptyProductions = new ItemProviderStub<ProductionItem>();

        #endregion

        #region Provider of Production Tracking

        /// <summary>
        /// Static stub returned to every caller.
        /// </summary>
        public IItemsProvider<ProductionTrackingItem> EmptyProductionTracking => kEmptyTrackings;

        private static readonly ItemProviderStub<ProductionTrackingItem> kEmptyTrackings = new ItemProviderStub<ProductionTrackingItem>();

        /// <summary>
        /// Returns false for an empty uid, an unknown production, or any exception while deleting.
        /// The mesh file is deleted before the row is removed, so if the file deletion throws, the
        /// row stays in the table.
        /// </summary>
        public bool DeleteProduction(Guid uidProduction)
        {
            if (uidProduction == Guid.Empty) { return false; }

            FileModel dataset = GetDatasetModel();
            bool success = true;
            lock (dataset.ProductionTable)
            {
                FileModel.ProductionTableRow row = dataset.ProductionTable.FindByuidProduction(uidProduction);
                if (row != null)
                {
                    try
                    {
                        row.strMeshPath.SafeDeleteFile();
                        dataset.ProductionTable.RemoveProductionTableRow(row);
                    }
                    catch (Exception) { success = false; }
                }
                else
                {
                    success = false;
                }
            }
            return success;
        }

        #endregion

        #region Production Exists

        /// <summary>
        /// Unlike the other methods, there is no empty-uid check here; an empty uid simply goes
        /// through the lookup.
        /// </summary>
        public bool Exists(Guid uidProduction)
        {
            FileModel dataset = GetDatasetModel();
            lock (dataset.ProductionTable)
            {
                return (dataset.ProductionTable.FindByuidProduction(uidProduction) != null);
            }
        }

        #endregion

        #region Production Loading

        /// <summary>
        /// Both stored XML blobs are needed: the entity XML fills the production object, and the
        /// required-parameters XML is parsed with validation turned off and assigned to
        /// RequiredParameters. A missing row throws EntityException.
        /// </summary>
        public void Load(Guid uidProduction, ProductionEntity production)
        {
            if (uidProduction == Guid.Empty) { throw new ArgumentException("Invalid production UID"); }
            if (production == null) { throw new ArgumentNullException("production"); }

            FileModel dataset = GetDatasetModel();
            lock (dataset.ProductionTable)
            {
                FileModel.ProductionTableRow row = dataset.ProductionTable.FindByuidProduction(uidProduction);
                if (row == null) { throw new EntityException<ProductionEntity>(uidProduction, EntityAction.Loading); }

                using (MemoryStream stream = new MemoryStream(row.xmlObject))
                {
                    production.ReadXml(stream);
                }

                using (MemoryStream stream = new MemoryStream(row.xmlRequired))
                {
                    production.RequiredParameters = XmlFactory.Read(stream, new XmlReaderSettings() { ValidationType = ValidationType.None });
                }
            }
        }

        #endregion

        #region Loading Mill Mesh

        /// <summary>
        /// Copies the mesh file into the caller's stream, truncating it first and rewinding it
        /// afterwards when the stream is seekable. Returns false when the row or file is missing or
        /// the file is empty. The length is captured inside the lock and the result is computed
        /// after the lock is released.
        /// </summary>
        public bool LoadMillMesh(Guid uidProduction, Stream millMesh)
        {
            if (uidProduction == Guid.Empty) { throw new ArgumentException("Invalid production UID"); }
            if (millMesh == null) { throw new ArgumentNullException("millMesh"); }

            FileModel dataset = GetDatasetModel();
            long length;
            lock (dataset.ProductionTable)
            {
                FileModel.ProductionTableRow row = dataset.ProductionTable.FindByuidProduction(uidProduction);
                if (row == null || File.Exists(row.strMeshPath) == false)
                {
                    return false;
                }

                if (millMesh.CanSeek) { millMesh.SetLength(0); }
                using (FileStream stream = new FileStream(row.strMeshPath, FileMode.Open, FileAccess.Read))
                {
                    length = stream.Length;
                    stream.CopyTo(millMesh);
                }

                millMesh.Flush();
                if (millMesh.CanSeek) { millMesh.Position = 0; }
            }
            return (length != 0);
        }

        #endregion
    }
}
