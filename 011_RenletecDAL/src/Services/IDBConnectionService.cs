/*
 * Current database connection: server, database and role details, disconnect, exception
 * classification and wrapping, and per-schema version lookup.
 */
using Renletec.Common;
using System;

namespace Renletec.DAL.Services
{
	public interface IDBConnectionService
	{
		string Server { get; }
		string Database { get; }
		string DatabaseId { get; }
		RenletecRole UserRole { get; }

		void Disconnect();

		bool IsDatabaseException(Exception e);
		Exception HandleException(Exception e);

		Version GetSchemaVersion(RenletecDatabaseSchema schema);
	}
}
