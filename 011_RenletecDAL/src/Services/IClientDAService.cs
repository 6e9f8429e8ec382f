/*
 * Client data-access contract: it loads a client into a given entity and its photo into a stream,
 * saves, deletes, merges two clients, copies one under a suffix, and queries existence and
 * creation info.
 */
using Renletec.Common.Data;
using System;
using System.IO;

namespace Renletec.DAL.Services
{
	public interface IClientDAService : IDAServiceBase, IServiceBase, ITransactionManager
	{
		void Load(Guid uidClient, ClientEntity client);
		bool LoadPhoto(Guid uidClient, Stream photo);
		void Save(ClientEntity client);

		bool Delete(Guid uidClient);
		void Merge(Guid uidSource, Guid uidTarget);
		Guid Copy(Guid uidSource, string copySuffix);

		bool Exists(Guid uidClient);
		CreationInfo LoadCreationInfo(Guid uidClient);
	}

	public enum ClientDAVersion
	{
		DA_VER2 = 2,
	}

	/// <summary>
	/// The version-2 extension lets a caller check for DA_VER2 before calling Branch.
	/// </summary>
	public interface IClientDAService2 : IClientDAService, IDAServiceBase, IServiceBase, ITransactionManager
	{
		bool IsInterfaceSupported(ClientDAVersion version);
		Guid Branch(Guid uidSource, string copySuffix, string idSource,bool deleteOriginal);
	}
}
