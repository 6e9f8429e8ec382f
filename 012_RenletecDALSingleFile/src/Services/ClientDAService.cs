/*
 * Stores and reads client entities in the in-memory file dataset: each client is one ClientTable
 * row holding the entity serialized as XML bytes, plus a path to a separate photo file. Every
 * table access runs under a lock on the ClientTable object. Save and Load work as a pair on
 * birthdates: Save writes a stub date in place of a missing birthdate, and Load maps that stub
 * back to null. Photos are stored as blob files at paths from the dataset manager and copied back
 * into a caller's stream on request.
 */
using BLToolkit.EditableObjects;
using Renletec.Common.Utility;
using Renletec.DAL.Services;
using Renletec.DAL.SingleFile.Dataset;
using Renletec.DAL.SingleFile.Extensions;
using RalmeLor.Services;
using Prism.Events;
using System;
using System.IO;

namespace Renletec.DAL.SingleFile.Services
{
    public partial class ClientDAService : DAServiceBase, IClientDAService2, IClientDAService, IDAServiceBase, IServiceBase, ITransactionManager
    {
        /// <summary>
        /// Property name of Birthdate taken from the lambda; it drives the accept, reject and dirty
        /// checks on that single field.
        /// </summary>
        private static readonly string kBirthdayFieldName = PropertyExtensions.GetPropertyName<ClientEntity>(m => m.Birthdate);

        public ClientDAService(DatasetManager manager, IEventAggregator eventAggregator)
            : base(manager, eventAggregator)
        {
        }

        public bool Exists(Guid uidClient)
        {
            // FindClientRow takes this same lock again; C# locks are re-entrant on one thread, so
            // the nesting is allowed.
            lock (GetDatasetModel().ClientTable)
            {
                return FindClientRow(uidClient) != null;
            }
        }

        public bool IsInterfaceSupported(ClientDAVersion version)
        {
            // Reports support for any version value without inspecting it.
            return true;
        }

        public void Load(Guid uidClient, ClientEntity client)
        {
            if (uidClient == Guid.Empty)
            {
                throw new ArgumentException("Invalid client UID");
            }
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }

            FileModel model = GetDatasetModel();
            lock (model.ClientTable)
            {
                FileModel.ClientTableRow row = model.ClientTable.FindByuidClient(uidClient);
                // A row whose XML is null counts as not found, the same as a missing row.
                if (row == null || row.xmlObject == null)
                {
                    throw new EntityNotFoundException<ClientEntity>(uidClient, EntityAction.Load);
                }

                using (MemoryStream stream = new MemoryStream(row.xmlObject))
                {
                    client.ReadXml(stream);
                }

                // Save never stores a null birthdate, so reading the stub date back means none was
                // given; it is set to null and accepted so the entity is not left dirty on that
                // field.
                DateTime birthdate = client.Birthdate.Value;
                if (birthdate == SEDataConstants.kBirthdateStub.Date)
                {
                    client.Birthdate = null;
                    client.AcceptMemberChanges(kBirthdayFieldName);
                }
            }
        }

        public CreationInfo LoadCreationInfo(Guid uidClient)
        {
            if (uidClient == Guid.Empty)
            {
                // Unlike Load, an empty id or an unknown row gives null rather than an exception.
                return null;
            }

            FileModel model = GetDatasetModel();
            lock (model.ClientTable)
            {
                FileModel.ClientTableRow row = model.ClientTable.FindByuidClient(uidClient);
                if (row == null || row.xmlObject == null)
                {
                    return null;
                }

                // Deserializes into a throwaway entity only to read its creation info.
                ClientEntity client = InstanceOf<ClientEntity>.Create();
                using (MemoryStream stream = new MemoryStream(row.xmlObject))
                {
                    client.ReadXml(stream);
                }
                return client.CreationInfo;
            }
        }

        public bool LoadPhoto(Guid uidClient, Stream photo)
        {
            if (uidClient == Guid.Empty)
            {
                throw new ArgumentException("Invalid client UID");
            }
            if (photo == null)
            {
                throw new ArgumentNullException("photo");
            }

            long length = 0L;
            lock (GetDatasetModel().ClientTable)
            {
                FileModel.ClientTableRow row = FindClientRow(uidClient);
                // A missing row and a stored path whose file is gone (for example after Save
                // deleted it) both give false.
                if (row == null || !File.Exists(row.strPhotoPath))
                {
                    return false;
                }

                // A seekable destination is emptied first and rewound afterwards, so the caller
                // reads just the photo from the start; a non-seekable one is simply written to.
                if (photo.CanSeek)
                {
                    photo.SetLength(0L);
                }
                using (FileStream file = new FileStream(row.strPhotoPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    length = file.Length;
                    file.CopyTo(photo);
                }
                photo.Flush();
                if (photo.CanSeek)
                {
                    photo.Position = 0L;
                }
            }
            // True only when the file had bytes: a 0-byte photo file is still copied but yields
            // false.
            return length != 0L;
        }

        public void Save(ClientEntity client)
        {
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }

            FileModel model = GetDatasetModel();
            // Read before UpdateCreationInfo and AcceptChanges, so the insert-or-update choice
            // below reflects the entity as passed in.
            bool isNew = client.IsNew;
            EntityExtensions.UpdateCreationInfo(client, GetStationID());
            client.AcceptChanges();

            FileModel.ClientTableRow row;
            // Set after AcceptChanges, so Birthdate becomes a dirty member; the check at the end
            // relies on that to undo it.
            if (!client.Birthdate.HasValue)
            {
                client.Birthdate = SEDataConstants.kBirthdateStub.Date;
            }

            lock (model.ClientTable)
            {
                if (isNew)
                {
                    row = model.ClientTable.NewClientTableRow();
                    row.uidClient = client.Uid;
                }
                else
                {
                    row = model.ClientTable.FindByuidClient(client.Uid);
                }

                row.strEntityID = client.Id;
                row.ysnModified = true;
                using (MemoryStream stream = new MemoryStream())
                {
                    client.WriteXml().Save(stream);
                    row.xmlObject = stream.ToArray();
                }

                // Each save with a photo writes a new blob file from position 0 of the photo
                // stream; with no photo, an existing client's old file is deleted while the row
                // keeps its path.
                if (client.Photo != null && client.Photo.Length != 0L)
                {
                    row.strPhotoPath = CreateBlobPath();
                    using (FileStream file = new FileStream(row.strPhotoPath, FileMode.Create, FileAccess.Write))
                    using (new ScopedStreamState(client.Photo, 0L))
                    {
                        client.Photo.CopyTo(file);
                    }
                }
                else if (!isNew)
                {
                    PathExtensions.SafeDeleteFile(row.strPhotoPath);
                }

                // The row joins the table only after all its columns are filled.
                if (isNew)
                {
                    model.ClientTable.AddClientTableRow(row);
                }
            }

            // Rejecting the change restores the null birthdate the caller passed, so the stub
            // exists only in the stored XML.
            if (client.IsDirtyMember(kBirthdayFieldName))
            {
                client.RejectMemberChanges(kBirthdayFieldName);
            }
        }

        private FileModel.ClientTableRow FindClientRow(Guid uidClient)
        {
            FileModel model = GetDatasetModel();
            lock (model.ClientTable)
            {
                return model.ClientTable.FindByuidClient(uidClient);
            }
        }
    }
}
