/*
 * Wraps another client data-access service and forwards every member to it unchanged, except Load.
 * After the wrapped service loads a client, Load fills an empty first or last name with a fixed
 * placeholder string and a null birthdate with the stub birthdate's date.
 */
using System;
using System.Data;
using System.IO;
using Renletec.DAL;
using Renletec.DAL.Services;
using RalmeLor.Services;

namespace RalmeLor.Module.DataFlow.Services {
    internal class ClientDAServiceProxy : IClientDAService {
        public ClientDAServiceProxy(IClientDAService service) => m_service = service;

        public bool IsRunning => m_service.IsRunning;

        public void BeginTransaction() => m_service.BeginTransaction();

        public void BeginTransaction(IsolationLevel isolationLevel) => m_service.BeginTransaction(isolationLevel);

        public void CommitTransaction() => m_service.CommitTransaction();

        public Guid Copy(Guid uidSource, string copySuffix) => m_service.Copy(uidSource, copySuffix);

        public bool Delete(Guid uidClient) => m_service.Delete(uidClient);

        public bool Exists(Guid uidClient) => m_service.Exists(uidClient);

        public void Load(Guid uidClient, ClientEntity client) {
            m_service.Load(uidClient, client);
            if (String.IsNullOrEmpty(client.FirstName)) {
                client.FirstName = "$RENLETEC$";
            }
            if (String.IsNullOrEmpty(client.LastName)) {
                client.LastName = "$SE$";
            }
            if (client.Birthdate == null) {
                client.Birthdate = SEDataConstants.kBirthdateStub.Date;
            }
            // The placeholder assignments mark the entity dirty, so AcceptChanges runs afterwards
            // to make the loaded client read as unchanged; a client the wrapped service loaded
            // already dirty is also accepted here.
            if (client.IsDirty) {
                client.AcceptChanges();
            }
        }

        public CreationInfo LoadCreationInfo(Guid uidClient) => m_service.LoadCreationInfo(uidClient);

        public bool LoadPhoto(Guid uidClient, Stream photo) => m_service.LoadPhoto(uidClient, photo);

        public void Merge(Guid uidSource, Guid uidTarget) => m_service.Merge(uidSource, uidTarget);

        public void RollbackTransaction() => m_service.RollbackTransaction();

        public void Save(ClientEntity client) => m_service.Save(client);

        private IClientDAService m_service;
    }
}
