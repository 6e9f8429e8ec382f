/*
 * Explicit transaction control; BeginTransaction can take a System.Data isolation level.
 */
using System.Data;

namespace Renletec.DAL.Services
{
	public interface ITransactionManager
	{
		void BeginTransaction();
		void BeginTransaction(IsolationLevel isolationLevel);

		void CommitTransaction();
		void RollbackTransaction();
	}
}
