/*
 * Defines a measurement entity whose metadata and binary data load separately. Load resets the
 * entity and lets an IMeasurementDAService fill its fields. LoadData later fetches the Data stream
 * once and counts as a pending load while it runs, and Save hands the entity to the service. The
 * service calls in all three run under SyncRoot. WriteXml and ReadXml exchange the metadata, not
 * Data, as an XML document, and ReadXmlAsMeasurementItem reads the same document into a light
 * MeasurementItem. CreateGeoReader turns Data into a reader chosen by Format.
 */
using BLToolkit.Mapping;
using Renletec.Common.Utility;
using Renletec.Common.Xml;
using Renletec.DAL.Services;
using Renletec.DAL.Xml;
using Rig.Interop;
using System;
using System.IO;
using System.Linq.Expressions;
using System.Xml;

namespace Renletec.DAL
{
    public abstract class MeasurementEntity : LobEntityBase, IGeometryData, IXmlExchange
    {
        [MapIgnore]
        public bool IsDataLoaded { get; private set; }

        [MapIgnore]
        public bool HasData { get { return !String.IsNullOrWhiteSpace(Format) && Data.Length > 0; } }

        public abstract Guid UidClient { get; internal set; }

        public abstract CreationInfo CreationInfo { get; }

        public abstract string Format { get; set; }

        [BLToolkit.TypeBuilder.InstanceType(typeof(EditableObjects.EditableStream<MemoryStream>))]
        public abstract Stream Data { get;  }

        public void InitNew(Guid uidClient)
        {
            lock (SyncRoot)
            {
                using (new ScopedNotifyLock(this))
                {
                    InitNew();
                    UidClient = uidClient;
                    // Accepting the change right away keeps the freshly set UidClient from marking
                    // the new entity as modified.
                    AcceptMemberChanges(() => UidClient);
                }
            }
        }

        public void Load(Guid uidClient, IMeasurementDAService service)
        {
            lock (SyncRoot)
            {
                using (new ScopedNotifyLock(this))
                {
                    InitNew();
                    IsDataLoaded = false;                    
                    // Only metadata is filled here; IsDataLoaded stays false, so Data is fetched
                    // by a later LoadData call.
                    service.Load(uidClient, this);
                }
            }
        }

        public void LoadData(IMeasurementDAService service)
        {
            if (IsDataLoaded)
            {
                return;
            }

            // BeginPendingLoad runs before the try and EndPendingLoad runs in the finally, so the
            // counter returns to its earlier value even when the service throws. In that case
            // IsDataLoaded stays false, and the next call tries again.
            BeginPendingLoad();
            LockNotifyChanges();
            try
            {
                lock (SyncRoot)
                {
                    service.LoadData(Uid, Data);
                                        
                    IsDataLoaded = true;
                }
            }
            finally
            {
                EndPendingLoad();
                UnlockNotifyChanges();
            }
        }

        public void Save(IMeasurementDAService service)
        {
            lock (SyncRoot)
            {
                // Changes are accepted after the service saves, so the entity still reads as
                // modified if saving fails.
                service.Save(this);
                AcceptChanges();
            }
        }

        public GeoFormatReader CreateGeoReader()
        {
            using (var streamState = new ScopedStreamState(Data, 0L))
            { 
                // Format selects the reader factory in GeoFormatManager.Current, and the reader is
                // created over Data while a ScopedStreamState for offset 0 is in effect.
                return GeoFormatManager.Current[Format].CreateReader(Data);
            }
        }

        public override void InitNew()
        {
            lock(SyncRoot)
            {
                using(new ScopedNotifyLock(this))
                {
                    this.CreationInfo.InitNew();
                    UidClient = Guid.Empty;
                    IsDataLoaded = false;
                    Format = string.Empty;

                    // Truncating Data drops any loaded bytes, which matches IsDataLoaded being
                    // reset above.
                    Data.SetLength(0);

                    // base.InitNew runs last, still inside the notify lock; in LobEntityBase it
                    // resets the pending-load counter.
                    base.InitNew();
                }
            }
        }        

        #region IXmlExchange Members

        public XmlDocument WriteXml()
        {
            var doc = XmlEntityExtensions.CreateDocument("MeasurementExchange", XmlConstants.kXmlMeasurementExchangeUri);

            // The element names here must match what ReadXml and ReadXmlAsMeasurementItem select
            // under the entity prefix.
            doc.DocumentElement.AddElement("UID").WriteGuid(this.Uid);
            doc.DocumentElement.AddElement("UIDClient").WriteGuid(this.UidClient);
            doc.DocumentElement.AddElement("SourceID").WriteString(this.SourceId);

            doc.DocumentElement.AddElement("CreationInfo").WriteCreationInfo(this.CreationInfo);

            doc.DocumentElement.AddElement("Format", this.Format);

            return doc;
        }

        public void ReadXml(Stream xml)
        {
            var loaded = XmlEntityExtensions.LoadDocument(xml, XmlConstants.kXmlMeasurementExchangeUri, 
                                                          XmlConstants.kXsdMeasurementExchangeFileName);

            // Item2 is the namespace manager that binds the entity prefix used in each XPath; Id
            // is cleared because the document carries no Id.
            this.Uid = loaded.Item1.DocumentElement.SelectSingleNode("entity:UID", loaded.Item2).ReadGuid();
            this.UidClient = loaded.Item1.DocumentElement.SelectSingleNode("entity:UIDClient", loaded.Item2).ReadGuid();
            this.SourceId = loaded.Item1.DocumentElement.SelectSingleNode("entity:SourceID", loaded.Item2).ReadString();
            this.Id = String.Empty;

            loaded.Item1.DocumentElement.SelectSingleNode("entity:CreationInfo", loaded.Item2).ReadCreationInfo(this.CreationInfo, loaded.Item2);            

            this.Format = loaded.Item1.DocumentElement.SelectSingleNode("entity:Format", loaded.Item2).ReadString();
        }

        public static MeasurementItem ReadXmlAsMeasurementItem(Stream xml)
        {
            var loaded = XmlEntityExtensions.LoadDocument(xml, XmlConstants.kXmlMeasurementExchangeUri,
                                                          XmlConstants.kXsdMeasurementExchangeFileName);

            // Unlike ReadXml, this reads no SourceID and takes only the creation date from
            // CreationInfo.
            var item = new MeasurementItem();

            item.Uid = loaded.Item1.DocumentElement.SelectSingleNode("entity:UID", loaded.Item2).ReadGuid();
            item.UidClient = loaded.Item1.DocumentElement.SelectSingleNode("entity:UIDClient", loaded.Item2).ReadGuid();
            item.Format = loaded.Item1.DocumentElement.SelectSingleNode("entity:Format", loaded.Item2).ReadString();
            item.Id = String.Empty;
            item.CreationDate = loaded.Item1.DocumentElement.SelectSingleNode("entity:CreationInfo", loaded.Item2).ReadCreationDate(loaded.Item2);

            return item;
        }

        #endregion
    }

    /// <summary>
    /// Read-only summary of a measurement without its Data, filled only inside the assembly.
    /// </summary>
    public class MeasurementItem
    {
        public Guid Uid { get; internal set; }

        public Guid UidClient { get; internal set; }

        public string Id { get; internal set; }

        public DateTime CreationDate { get; internal set; }

        public string Format { get; internal set; }
    }
}
