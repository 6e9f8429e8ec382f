/*
 * A client record whose scalar fields, address, creation info and photo stream are supplied by a
 * concrete subclass, with load, save, delete, merge and photo handling built on top. Load and
 * Refresh fill the entity through an IClientDAService, while the photo is fetched separately on
 * demand; m_isPhotoLoaded tracks whether Photo already holds the stored state. Operations that
 * change state take SyncRoot and wrap their assignments in a ScopedNotifyLock. The photo
 * operations raise the Photo change notification only after leaving both. WriteXml and ReadXml map
 * the fields to and from a client exchange XML document, without the photo.
 */
using System;
using System.IO;
using System.Linq.Expressions;
using System.Xml;
using BLToolkit.TypeBuilder;
using BLToolkit.ComponentModel;
using BLToolkit.ComponentModel.Validation;
using BLToolkit.EditableObjects;
using Renletec.Common.Utility;
using Renletec.Common.Xml;
using Renletec.DAL.Xml;
using Renletec.DAL.EditableObjects;
using Renletec.DAL.Services;
using Renletec.DAL.Validation;

namespace Renletec.DAL
{
	/// <summary>
	/// Client entity.
    ///    <list type="bullet">
    /// 		<item>
    /// 			<description>Creation info</description>
    /// 		</item>
    /// 		<item>
    /// 			<description>Name</description>
    /// 		</item>
    /// 		<item>
    /// 			<description>Address</description>
    /// 		</item>
    /// 		<item>
    /// 			<description>photo</description>
    /// 		</item>
    /// 		<item>
    /// 			<description>Various contact infos</description>
    /// 		</item>
    /// 		<item>
    /// 			<description> notes</description>
    /// 		</item>
    /// 	</list>
    /// The key Uid is immutable
    /// </summary>
	public abstract class ClientEntity : LobEntityBase, IXmlExchange
	{
        /// <summary>
        /// True when Photo already reflects the stored photo, or when there is none to fetch. It
        /// starts true because a fresh entity has no stored photo, and Load, Refresh and ReadXml
        /// set it to false so that LoadPhoto knows it must call the service.
        /// </summary>
        bool m_isPhotoLoaded = true;

        public ClientEntity()
        {
        }

        /// <summary>
        /// Read under SyncRoot so it pairs with the writes in the locked photo operations.
        /// </summary>
        public bool PhotoLoaded { get { lock (SyncRoot) { return m_isPhotoLoaded; } } }

        #region IMPLEMENT ABSTRACT MEMBERS

        public abstract CreationInfo CreationInfo { get; }
        
        public abstract string Salutation { get; set; }
        
        public abstract string Title { get; set; }
        
        [RenletecRequired]
        public abstract string FirstName { get; set; }
        
        [RenletecRequired]
        public abstract string LastName { get; set; }

        /// <summary>
        /// Nullable so that InitNew can leave it unset. WriteXml casts it to DateTime, which throws
        /// InvalidOperationException if it is still null.
        /// </summary>
        [RenletecRequired]
        public abstract DateTime? Birthdate { get; set; }

        /// <summary>
        /// Get-only, so the instance is never replaced. InitNew and ReadXml reset or fill the
        /// existing object in place.
        /// </summary>
        public abstract Address Address { get; }

        public abstract string PhonePrivate { get; set; }
        
        public abstract string PhoneWork { get; set; }

        public abstract string PhoneMobile { get; set; }
        
        public abstract string Fax { get; set; }
        
        public abstract string Email { get; set; }
        
        public abstract string Web { get; set; }

        public abstract string Facebook { get; set; }

        public abstract string Twitter { get; set; }
        
        public abstract string InsuranceType { get; set; }

        public abstract string InsuranceCompany { get; set; }

        public abstract string Responsible { get; set; }

        public abstract string Notes { get; set; }

        public abstract string TechnicalNotes { get; set; }

        public abstract bool Mailing { get; set; }

        /// <summary>
        /// Get-only stream, so its contents are changed in place with SetLength(0) and CopyTo
        /// rather than by assigning a new stream. BLToolkit's InstanceType makes the built property
        /// an EditableStream over a MemoryStream.
        /// </summary>
        [InstanceType(typeof(EditableStream<MemoryStream>))]
        public abstract Stream Photo { get; }

        #endregion

        #region DAL ENTITY OPERATIONS

        /// <summary>
        /// Resets every field to an empty default under the lock. The reset covers the nested
        /// CreationInfo and Address objects and clears the photo bytes.
        /// </summary>
        public override void InitNew()
        {
            lock (SyncRoot)
            {
                using (new ScopedNotifyLock(this))
                {
                    CreationInfo.InitNew();
                    Address.InitNew();
                    Salutation = string.Empty;
                    Title = string.Empty;
                    FirstName = string.Empty;
                    LastName = string.Empty;
                    Birthdate = null;
                    PhonePrivate = string.Empty;
                    PhoneWork = string.Empty;
                    PhoneMobile = string.Empty;
                    Fax = string.Empty;
                    Email = string.Empty;
                    Web = string.Empty;
                    Facebook = string.Empty;
                    Twitter = string.Empty;
                    InsuranceType = string.Empty;
                    InsuranceCompany = string.Empty;
                    Responsible = string.Empty;
                    Notes = string.Empty;
                    TechnicalNotes = string.Empty;
                    // Mailing is the one field that defaults to true rather than empty or false.
                    Mailing = true;
                    // The photo is emptied and marked as loaded, because an unsaved client has
                    // nothing to fetch. A later LoadPhoto is then a no-op instead of a service
                    // call.
                    Photo.SetLength(0);
                    m_isPhotoLoaded = true;
                    base.InitNew();
                }
            }
        }

        /// <summary>
        /// Starts from InitNew, so any field the service does not fill keeps its empty default
        /// rather than a value from a previous client. The photo is left for LoadPhoto.
        /// </summary>
        public void Load(Guid uidClient, IClientDAService service)
        {
            lock (SyncRoot)
            {
                using (new ScopedNotifyLock(this))
                {
                    InitNew();
                    // Must come after InitNew, which sets the flag back to true.
                    m_isPhotoLoaded = false;
                    service.Load(uidClient, this);
                }
            }
        }

        /// <summary>
        /// Returns at once when the photo is already loaded. Otherwise the service writes the
        /// stored bytes into Photo, and AcceptMemberChanges records them as the unchanged baseline
        /// rather than as an edit. EndPendingLoad runs in the finally block even on the early
        /// return or an exception.
        /// </summary>
        public void LoadPhoto(IClientDAService service)
        {
            try
            {
                BeginPendingLoad();
                using (new ScopedNotifyLock(this))
                {
                    lock (SyncRoot)
                    {
                        if(PhotoLoaded)
                            return;
                        service.LoadPhoto(Uid, Photo);
                        AcceptMemberChanges(() => Photo); ;
                        m_isPhotoLoaded = true;
                    }
                }
            }
            finally
            {
                EndPendingLoad();
            }
            // Reached only after a real load. The early return and any exception leave the method
            // before this line, so no notification is sent in those cases.
            OnPropertyChanged(() => Photo);
        }

        /// <summary>
        /// Writes the stored photo of any client straight into the caller's stream and returns the
        /// service's result. No entity instance is touched.
        /// </summary>
        public static bool LoadPhoto(Guid uidClient, Stream photo, IClientDAService service)
        {
            return service.LoadPhoto(uidClient, photo);
        }

        /// <summary>
        /// Empties the photo and marks it as loaded, so a later LoadPhoto does not bring the stored
        /// photo back. Unlike LoadPhoto, no AcceptMemberChanges is called here.
        /// </summary>
        public void RemovePhoto()
        {
            try
            {
                BeginPendingLoad();
                using (new ScopedNotifyLock(this))
                {
                    lock (SyncRoot)
                    {
                        Photo.SetLength(0);
                        m_isPhotoLoaded = true;
                    }
                }
            }
            finally
            {
                EndPendingLoad();
            }
            OnPropertyChanged(() => Photo);
        }

        /// <summary>
        /// Replaces the photo with a copy of the caller's stream, read from position 0 whatever its
        /// current position is. The source must therefore be seekable. The caller keeps ownership
        /// of that stream.
        /// </summary>
        public void SetPhoto(Stream photo)
        {
            try
            {
                BeginPendingLoad();
                using (new ScopedNotifyLock(this))
                {
                    lock (SyncRoot)
                    {
                        Photo.SetLength(0);
                        photo.Position = 0;
                        photo.CopyTo(Photo);
                        // Rewinds the copy so that readers of Photo start at the first byte rather
                        // than at the end left by CopyTo.
                        Photo.Position = 0;
                        m_isPhotoLoaded = true;
                    }
                }
            }
            finally
            {
                EndPendingLoad();
            }
            OnPropertyChanged(() => Photo);
        }

        /// <summary>
        /// Changes are accepted after the service call, so if Save throws the entity still
        /// shows them as pending.
        /// </summary>
        public void Save(IClientDAService service)
        {
            // The lock spans both the service call and AcceptChanges, so no other locked operation
            // can change fields between the save and accepting it.
            lock (SyncRoot)
            {
                service.Save(this);
                AcceptChanges();
            }
        }

        /// <summary>
        /// A new, never-saved client is ignored. Otherwise the stored record is deleted and the
        /// entity is reset to a blank new client. If the service throws, InitNew is skipped and the
        /// entity keeps its values.
        /// </summary>
        public void Delete(IClientDAService service)
        {
            lock (SyncRoot)
            {
                if (IsNew)
                    return;

                Delete(Uid, service);
                InitNew();
            }
        }

        public static void Delete(Guid uidClient, IClientDAService service)
        {
            service.Delete(uidClient);
        }

        /// <summary>
        /// Needs a saved entity and throws InvalidOperationException when IsNew is set. The service
        /// receives uidSource as the source and this client's Uid as the target, and Refresh then
        /// reloads this entity.
        /// </summary>
        public void Merge(Guid uidSource, IClientDAService service)
        {
            lock (SyncRoot)
            {
                if (IsNew)
                    throw new InvalidOperationException();

                service.Merge(uidSource, Uid);
                Refresh(service);
            }
        }

        public static void Merge(Guid uidSource, Guid uidTarget, IClientDAService service)
        {
            service.Merge(uidSource, uidTarget);
        }

        /// <summary>
        /// Reloads in place without calling InitNew first, so only the fields the service sets are
        /// replaced. The photo is then cleared and that clearing is accepted, so the next LoadPhoto
        /// fetches the stored photo. Does nothing for a new entity.
        /// </summary>
        public void Refresh(IClientDAService service)
        {
            lock (SyncRoot)
            {
                if (IsNew)
                    return;
                service.Load(Uid, this);
                using (new ScopedNotifyLock(this))
                {
                    m_isPhotoLoaded = false;    // in case the thread was interrupted after the service call, var was true and partial load did not happen
                    Photo.SetLength(0);
                    AcceptMemberChanges(() => Photo); ;
                }
                // Raised after leaving the notify scope so that listeners see the emptied photo.
                OnPropertyChanged(() => Photo);
            }
        }

        /// <summary>
        /// Frees the photo bytes by truncating the stream; the stream object itself stays, since
        /// Photo cannot be reassigned.
        /// </summary>
        public override void DisposeLargeObjects()
        {
            base.DisposeLargeObjects();
            lock (SyncRoot) { Photo.SetLength(0); }
        }

        #endregion
        #region IXmlExchange

        /// <summary>
        /// Builds a ClientExchange document. UID, ClientID, SourceID, the names, Birthdate,
        /// CreationInfo and Mailing are always written, and the remaining strings go through
        /// WriteOptionalString. Photo is not exported.
        /// </summary>
        public XmlDocument WriteXml()
        {
            XmlDocument doc = XmlEntityExtensions.CreateDocument("ClientExchange", XmlConstants.kXmlClientExchangeUri);
            XmlNode element;
            element = doc.DocumentElement.AddElement("UID");
            element.WriteGuid(Uid);
            doc.DocumentElement.AddElement("ClientID", Id);
            doc.DocumentElement.AddElement("SourceID", SourceId);
            doc.DocumentElement.AddElement("FirstName", FirstName);
            doc.DocumentElement.AddElement("LastName", LastName);
            element = doc.DocumentElement.AddElement("Birthdate");
            element.WriteDate((DateTime)Birthdate);
            doc.DocumentElement.AddElement("CreationInfo").WriteCreationInfo(CreationInfo);
            doc.DocumentElement.WriteOptionalString("Salutation", Salutation);
            doc.DocumentElement.WriteOptionalString("Title", Title);
            // An address whose parts are all blank is left out of the document altogether.
            if (!Address.IsEmpty())
                doc.DocumentElement.AddElement("Address").WriteAddress(Address);
            doc.DocumentElement.WriteOptionalString("PhonePrivate", PhonePrivate);
            doc.DocumentElement.WriteOptionalString("PhoneWork", PhoneWork);
            doc.DocumentElement.WriteOptionalString("PhoneMobile", PhoneMobile);
            doc.DocumentElement.WriteOptionalString("Fax", Fax);
            doc.DocumentElement.WriteOptionalString("Email", Email);
            doc.DocumentElement.WriteOptionalString("Web", Web);
            doc.DocumentElement.WriteOptionalString("Facebook", Facebook);
            doc.DocumentElement.WriteOptionalString("Twitter", Twitter);
            doc.DocumentElement.WriteOptionalString("InsuranceType", InsuranceType);
            doc.DocumentElement.WriteOptionalString("InsuranceCompany", InsuranceCompany);
            doc.DocumentElement.WriteOptionalString("Responsible", Responsible);
            doc.DocumentElement.WriteOptionalString("Notes", Notes);
            doc.DocumentElement.WriteOptionalString("TechNotes", TechnicalNotes);
            element = doc.DocumentElement.AddElement("Mailing");
            element.WriteBool(Mailing);
            return doc;
        }

        /// <summary>
        /// Looks up each element under the "entity" prefix, using the namespace manager returned
        /// with the loaded document. The values are assigned under the lock inside a notify scope,
        /// and AcceptChanges at the end makes the imported values the unchanged baseline.
        /// </summary>
        public void ReadXml(Stream xml)
        {
            Tuple<XmlDocument, XmlNamespaceManager> docNsPair = xml.LoadDocument(XmlConstants.kXmlClientExchangeUri, XmlConstants.kXsdClientExchangeFileName);
            XmlNode element;

            lock (SyncRoot)
            {
                using (new ScopedNotifyLock(this))
                {
                    element = docNsPair.Item1.DocumentElement.SelectSingleNode("entity:UID", docNsPair.Item2);
                    Uid = element.ReadGuid();
                    element = docNsPair.Item1.DocumentElement.SelectSingleNode("entity:ClientID", docNsPair.Item2);
                    Id = element.ReadString();
                    element = docNsPair.Item1.DocumentElement.SelectSingleNode("entity:SourceID", docNsPair.Item2);
                    SourceId = element.ReadString();
                    element = docNsPair.Item1.DocumentElement.SelectSingleNode("entity:FirstName", docNsPair.Item2);
                    FirstName = element.ReadString();
                    element = docNsPair.Item1.DocumentElement.SelectSingleNode("entity:LastName", docNsPair.Item2);
                    LastName = element.ReadString();
                    element = docNsPair.Item1.DocumentElement.SelectSingleNode("entity:Birthdate", docNsPair.Item2);
                    Birthdate = element.ReadDate();
                    element = docNsPair.Item1.DocumentElement.SelectSingleNode("entity:CreationInfo", docNsPair.Item2);
                    element.ReadCreationInfo(CreationInfo, docNsPair.Item2);
                    element = docNsPair.Item1.DocumentElement.SelectSingleNode("entity:Address", docNsPair.Item2);
                    element.ReadAddress(Address, docNsPair.Item2);
                    Salutation = docNsPair.Item1.DocumentElement.ReadOptionalString("entity:Salutation", docNsPair.Item2);
                    Title = docNsPair.Item1.DocumentElement.ReadOptionalString("entity:Title", docNsPair.Item2);
                    PhonePrivate = docNsPair.Item1.DocumentElement.ReadOptionalString("entity:PhonePrivate", docNsPair.Item2);
                    PhoneWork = docNsPair.Item1.DocumentElement.ReadOptionalString("entity:PhoneWork", docNsPair.Item2);
                    PhoneMobile = docNsPair.Item1.DocumentElement.ReadOptionalString("entity:PhoneMobile", docNsPair.Item2);
                    Fax = docNsPair.Item1.DocumentElement.ReadOptionalString("entity:Fax", docNsPair.Item2);
                    Email = docNsPair.Item1.DocumentElement.ReadOptionalString("entity:Email", docNsPair.Item2);
                    Web = docNsPair.Item1.DocumentElement.ReadOptionalString("entity:Web", docNsPair.Item2);
                    Facebook = docNsPair.Item1.DocumentElement.ReadOptionalString("entity:Facebook", docNsPair.Item2);
                    Twitter = docNsPair.Item1.DocumentElement.ReadOptionalString("entity:Twitter", docNsPair.Item2);
                    InsuranceType = docNsPair.Item1.DocumentElement.ReadOptionalString("entity:InsuranceType", docNsPair.Item2);
                    InsuranceCompany = docNsPair.Item1.DocumentElement.ReadOptionalString("entity:InsuranceCompany", docNsPair.Item2);
                    Responsible = docNsPair.Item1.DocumentElement.ReadOptionalString("entity:Responsible", docNsPair.Item2);
                    Notes = docNsPair.Item1.DocumentElement.ReadOptionalString("entity:Notes", docNsPair.Item2);
                    TechnicalNotes = docNsPair.Item1.DocumentElement.ReadOptionalString("entity:TechNotes", docNsPair.Item2);
                    element = docNsPair.Item1.DocumentElement.SelectSingleNode("entity:Mailing", docNsPair.Item2);
                    Mailing = element.ReadBool(false);
                    
                    // The photo bytes are not touched here, only flagged as not loaded.
                    m_isPhotoLoaded = false;    // it is possible to call load first and then load photo
                    AcceptChanges();
                }
            }
        }

        #endregion
    }
}
