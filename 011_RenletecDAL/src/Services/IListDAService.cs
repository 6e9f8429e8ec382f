/*
 * Loads the value list for a ListType, and updates lists by inserting values and deleting values
 * by Guid in one call.
 */
using Renletec.Common.Data;
using System.Collections.Generic;

namespace Renletec.DAL.Services
{
	public interface IListDAService : IDAServiceBase, IServiceBase, ITransactionManager
	{
		IItemsProvider<ListValue> EmptyList { get; }

		IItemsProvider<ListValue> LoadList(ListType listType);
		void UpdateList(IEnumerable<ListValue> insertValues, IEnumerable<System.Guid> deleteValue);
	}
}
