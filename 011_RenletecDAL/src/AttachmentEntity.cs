using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Linq.Expressions;
using BLToolkit.TypeBuilder;
using BLToolkit.ComponentModel;
using BLToolkit.ComponentModel.Validation;
using Renletec.Common.Utility;
using Renletec.Common.Xml;
using Renletec.DAL.Xml;

namespace Renletec.DAL
{
	/// <summary>
	/// Entity linked to an attachment. The name and extension for the download are stored.
    /// The default key is UID and is immutable.
	/// </summary>
	public abstract class AttachmentEntity : LobEntityBase, IXmlExchange
	{
        bool m_isDataLoaded = false;
        string m_downloadLocation;
        Stream m_data = null;

        public bool IsOrderAttachment
        {
            get
            {
                return UidOrder.HasValue ? Guid.Empty != UidOrder.Value : false;
            }
        }

        #region IMPLEMENT ABSTRACT MEMBERS

        public abstract Guid UidClient { get; internal set; }

        public abstract Guid? UidOrder { get; internal set; }
        
        public abstract CreationInfo CreationInfo { get; }
        
        public abstract string Name { get; set; }
        
        public abstract string Extension { get; set; }

        public abstract bool IsModelRelevant { get; set; }

        /// <summary>
        /// Assign a stream to this aspect. To clear the stream, assign null.
        /// </summary>
        public Stream Data
        {
            get { lock (SyncRoot) { return m_data; } }
            set
            {
                lock (SyncRoot)
                {
                    if (m_data != null)
                    {
                        if (m_data.Equals(value))
                            return;
                        else
                            DisposeStream(ref m_data);
                    }
                    m_data = value;
                }
            }
        }

        /// <summary>
        /// Returns true if the data has been loaded from the database. 
        /// </summary>
        public bool DataLoaded { get { lock (SyncRoot) { return m_isDataLoaded; } } }

        /// <summary>
        /// Returns the local path to which the data has been downloaded or null.
        /// </summary>
        public string DownloadLocation { get { lock (SyncRoot) { return m_downloadLocation; } } }

        /// <summary>
        /// Returns true if the data has been downloaded to a (temp) file. 
        /// </summary>
        public bool IsDownloaded { get { lock (SyncRoot) { return !string.IsNullOrEmpty(m_downloadLocation); } } }

        #endregion

        #region DATA ENTITY OPERATIONS

        public override void InitNew()
        {
            lock (SyncRoot)
            {
                using (new ScopedNotifyLock(this))
                {
                    CreationInfo.InitNew();
                    UidClient = Guid.Empty;
                    UidOrder = null;
                    Name = string.Empty;
                    Extension = string.Empty;
                    IsModelRelevant = false;
                    Data = null;
                    m_downloadLocation = null;
                    m_isDataLoaded = true;
                    base.InitNew();
                }
            }
        }

        public void InitNew(Guid uidClient)
        {
            lock (SyncRoot)
            {
                using (new ScopedNotifyLock(this))
                {
                    InitNew();
                    UidClient = uidClient;
                    AcceptMemberChanges(() => UidClient);
                }
            }
        }

        public void InitNew(Guid uidClient, Guid uidOrder)
        {
            lock (SyncRoot)
            {
                using (new ScopedNotifyLock(this))
                {
                    InitNew();
                    UidClient = uidClient;
                    UidOrder = uidOrder;
                    AcceptMemberChanges(() => UidClient);
                    AcceptMemberChanges(() => UidOrder);
                }
            }
        }

        public void Load(Guid uidAttachment, Services.IAttachmentDAService service)
        {
            lock (SyncRoot)
            {
                using (new ScopedNotifyLock(this))
                {
                    InitNew();
                    m_isDataLoaded = false;
                    service.Load(uidAttachment, this);
                }
            }
        }

        public void LoadData(string downloadPath, Services.IAttachmentDAService service)
        {
            LoadDataImpl(downloadPath, service);
        }

        public void LoadData(Services.IAttachmentDAService service)
        {
            LoadDataImpl(string.Empty, service);
        }

        public void Save(Renletec.DAL.Services.IAttachmentDAService service)
        {
            lock (SyncRoot)
            {
                service.Save(this);
                AcceptChanges();
            }
        }

        void LoadDataImpl(string downloadPath, Services.IAttachmentDAService service)
        {
            if (DataLoaded)
                return;
            Debug.Assert(Guid.Empty != Uid);   // uid has been set for partial loads
            BeginPendingLoad();
            LockNotifyChanges();
            try
            {
                DisposeStream(ref m_data);
                if (string.IsNullOrEmpty(downloadPath))
                {
                    // do not set persistent state or it might leak publicly
                    // the stream element is not part of the partial load request in case it has been set before!
                    m_data = new MemoryStream();
                    LoadDataImpl(m_data, service);
                }
                else
                {
                    using (FileStream fileStream = new FileStream(downloadPath, FileMode.Create, FileAccess.Write))
                    {
                        LoadDataImpl(fileStream, service);
                        fileStream.Flush();
                    }
                }
                m_isDataLoaded = true;
                m_downloadLocation = downloadPath;
            }
            finally
            {
                EndPendingLoad();
                UnlockNotifyChanges();
                OnPropertyChanged(() => DownloadLocation);
                OnPropertyChanged(() => Data);
                OnPropertyChanged(() => IsDownloaded);
                OnPropertyChanged(() => DataLoaded);
            }
        }

        void LoadDataImpl(Stream downloadStream, Services.IAttachmentDAService service)
        {
#if DEBUG
            Debug.WriteLine("AttachmentEntity.LoadData: database access");
#endif
            service.LoadData(Uid, downloadStream);
        }

        static void DisposeStream(ref Stream stream)
        {
            if (stream == null)
                return;
            stream.Dispose();
            stream = null;
        }

		public override void DisposeLargeObjects()
		{
			base.DisposeLargeObjects();
            Data = null;
		}

        #endregion
        #region IXmlExchange

        public XmlDocument WriteXml()
        {
            XmlDocument doc = XmlEntityExtensions.CreateDocument("AttachmentExchange", XmlConstants.kXmlAttachmentExchangeUri);
            XmlNode element;
            element = doc.DocumentElement.AddElement("UID");
            element.WriteGuid(Uid);
            element = doc.DocumentElement.AddElement("UIDClient");
            element.WriteGuid(UidClient);
            if (UidOrder.HasValue)
            {
                element = doc.DocumentElement.AddElement("UIDOrder");
                element.WriteGuid(UidOrder.Value);
            }
            element = doc.DocumentElement.AddElement("SourceID");
            element.WriteString(SourceId);
            doc.DocumentElement.AddElement("CreationInfo").WriteCreationInfo(CreationInfo);
            doc.DocumentElement.AddElement("Name", Name);    // Attention: must match exactly the definition order!
            doc.DocumentElement.AddElement("Extension", Extension);
            element = doc.DocumentElement.AddElement("ModelRelevant");
            element.WriteBool(IsModelRelevant);
            return doc;
        }

        public void ReadXml(Stream xml)
        {
            Tuple<XmlDocument, XmlNamespaceManager> docNsPair = xml.LoadDocument(XmlConstants.kXmlAttachmentExchangeUri, XmlConstants.kXsdAttachmentExchangeFileName);
            XmlNode element;

            lock (SyncRoot)
            {
                using (new ScopedNotifyLock(this))
                {
                    element = docNsPair.Item1.DocumentElement.SelectSingleNode("entity:UID", docNsPair.Item2);
                    Uid = element.ReadGuid();
                    element = docNsPair.Item1.DocumentElement.SelectSingleNode("entity:UIDClient", docNsPair.Item2);
                    UidClient = element.ReadGuid();
                    element = docNsPair.Item1.DocumentElement.SelectSingleNode("entity:SourceID", docNsPair.Item2);
                    SourceId = element.ReadString();
                    Id = string.Empty;  // not part of exchange format because of temporary losing uniquness at DB post!
                    element = docNsPair.Item1.DocumentElement.SelectSingleNode("entity:UIDOrder", docNsPair.Item2);
                    if (element != null)
                        UidOrder = element.ReadGuid();
                    else
                        UidOrder = null;
                    element = docNsPair.Item1.DocumentElement.SelectSingleNode("entity:CreationInfo", docNsPair.Item2);
                    element.ReadCreationInfo(CreationInfo, docNsPair.Item2);
                    element = docNsPair.Item1.DocumentElement.SelectSingleNode("entity:Name", docNsPair.Item2);
                    Name = element.ReadString();
                    element = docNsPair.Item1.DocumentElement.SelectSingleNode("entity:Extension", docNsPair.Item2);
                    Extension = element.ReadString();
                    element = docNsPair.Item1.DocumentElement.SelectSingleNode("entity:ModelRelevant", docNsPair.Item2);
                    IsModelRelevant = element.ReadBool();

                    m_isDataLoaded = false;
                    AcceptChanges();
                }
            }
        }

        #endregion
    }
}
