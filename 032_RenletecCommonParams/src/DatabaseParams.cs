/*
 * Holds fixed database defaults: instance and database names, an eight-character ID limit, minimum
 * server and schema versions, a source ID and four workflow GUIDs.
 */
using System;

namespace Renletec.Common.Params
{
	public static class DatabaseParams
	{
		public static readonly string DefaultInstanceNameName = "FIFSQL";
		public static readonly string DefaultDatabaseName = "RENLETEC";
		public static readonly int MaxDatabaseIdLength = 8;

		
		public static readonly Version MinSQLServerVersion = new Version(10, 50, 0, 0);
		/// <summary>
		/// A two-component Version leaves Build at -1, so Version(1, 3) compares lower than
		/// Version(1, 3, 0); compare it against versions with the same number of components.
		/// </summary>
		public static readonly Version MinExchangeSchemaVersion = new Version(1, 3);

		public static readonly string MillCenterSourceID = "MCTR";

		public static readonly Guid MillCenterClientWF = new Guid("{00000000-0000-0000-0000-000000000002}");
		public static readonly Guid MillCenterServerWF = new Guid("{00000000-0000-0000-0000-000000000003}");
		public static readonly Guid PrintCenterClientWF = new Guid("{00000000-0000-0000-0000-000000000004}");
		public static readonly Guid PrintCenterServerWF = new Guid("{00000000-0000-0000-0000-000000000005}");

		public static readonly Version MinMillCenterExchangeSchemaVersion = new Version(1, 4);
	};
}
