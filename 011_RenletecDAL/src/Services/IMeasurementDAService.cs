/*
 * Measurement data-access contract per client: a sorted measurement list or an empty provider,
 * loading a record into a given entity and its data into a stream, saving, single and per-client
 * delete, and an existence check.
 */
using Renletec.Common.Data;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace Renletec.DAL.Services
{
	public interface IMeasurementDAService : IDAServiceBase, IServiceBase, ITransactionManager
	{
		IItemsProvider<MeasurementItem> EmptyMeasurements { get; }

		IItemsProvider<MeasurementItem> LoadMeasurements(System.Guid uidClient, IEnumerable<SortDescription> sortDescription);

		void Load(System.Guid uidMeasurement, MeasurementEntity measurement);
		bool LoadData(System.Guid uidMeasurement, Stream data);

		void Save(MeasurementEntity measurement);

		bool Delete(System.Guid uidMeasurement);
		void DeleteAll(System.Guid uidClient);

		bool Exists(System.Guid uidMeasurement);
	}
}
