namespace Renletec.DAL.Services
{
	/// <summary>
	/// Structure used to pass into IExchangeWriter and IExchangeReader when
	/// importing or exporting data.
	/// </summary>
	public class ExchangeContext
	{
		/// <summary>
		/// Initializes a new instance of ExchangeContext class.
		/// </summary>
		public ExchangeContext()
		{
			// Both flags start off, so transactions and the legacy reader stay disabled unless a
			// caller opts in.
			UseTransactionIsolation = false;
			UseLegacyReader = false;
		}

		/// <summary>
		/// Gets or sets the temporary folder used by the exchange code.
		/// </summary>
		public string TempFolder { get; set; }

		/// <summary>
		/// Gets or sets the callback invoked by the exchange context to update
		/// the import/export progress.
		/// </summary>
		public ExchangeProgressHandler ProgressCallback { get; set; }

		/// <summary>
		/// Gets or sets the export/import options.
		/// </summary>
		public ExchangeOptions Options { get; set; }

		/// <summary>
		/// Gets or sets the conflict resolution mechanism.
		/// </summary>
		public ExchangeConflictActions ConflictResolution { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the transaction isolation level
		/// is used for import/export. Transaction isolation levels are supported by 
		/// fired and repository (e.g. Sql Server or Postgress) databases and ensure
		/// that the service won't modify or viewing the database contents while an
		/// import is active.
		/// </summary>
		public bool UseTransactionIsolation { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the fired reader should stream data
		/// using an external buffer or using data streams as they are fetched from disk.
		/// </summary>
		public bool UseLegacyReader { get; set; }

		/// <summary>
		/// Gets or sets an identifier for the target database.
		/// </summary>
		public string TargetDBID { get; set; }

		/// <summary>
		/// Provides access to client data service.
		/// </summary>
		public IClientDAService ClientDAService { get; set; }

		/// <summary>
		/// Provides access to order data service.
		/// </summary>
		public IOrderDAService OrderDAService { get; set; }

		/// <summary>
		/// Provides access to production data service.
		/// </summary>
		public IProductionDAService ProductionDAService { get; set; }
		
		/// <summary>
		/// Provides access to the attachment data service.
		/// </summary>
		public IAttachmentDAService AttachmentDAService { get; set; }

		/// <summary>
		/// Provides access to the measurement data service.
		/// </summary>
		public IMeasurementDAService MeasurementDAService { get; set; }

		/// <summary>
		/// Provides access to the exchange data service.
		/// </summary>
		public IExchangeDAService3 ExchangeDAService { get; set; }

		/// <summary>
		/// Provides access to the search service.
		/// </summary>
		public ISearchService2 SearchService { get; set; }

		/// <summary>
		/// Begins a new transaction using all services if transaction isolation is enabled.
		/// </summary>
		public virtual void BeginTransaction()
		{
			// When isolation is off this is a no-op, so callers can bracket work with
			// Begin/Commit/Rollback unconditionally.
			if (!UseTransactionIsolation) return;

			// Services are started in a fixed order and any service left null is skipped by the
			// helper, so a partly filled context does not throw here.
			BeginTransaction(ClientDAService);
			BeginTransaction(OrderDAService);
			BeginTransaction(ProductionDAService);
			BeginTransaction(AttachmentDAService);
			BeginTransaction(MeasurementDAService);
			BeginTransaction(ExchangeDAService);
		}

		/// <summary>
		/// Commits a transaction using all services if transaction isolation is enabled.
		/// </summary>
		public virtual void CommitTransaction()
		{
			if (!UseTransactionIsolation) return;

			// Each service commits independently in the same order as Begin; if one commit throws,
			// the services after it are left with open transactions.
			CommitTransaction(ClientDAService);
			CommitTransaction(OrderDAService);
			CommitTransaction(ProductionDAService);
			CommitTransaction(AttachmentDAService);
			CommitTransaction(MeasurementDAService);
			CommitTransaction(ExchangeDAService);
		}

		/// <summary>
		/// Rollbacks a transaction using all services if transaction isolation is enabled.
		/// </summary>
		public virtual void RollbackTransaction()
		{
			if (!UseTransactionIsolation) return;

			// Rollback walks the same services in the same order, and null services are skipped as
			// in Begin and Commit.
			RollbackTransaction(ClientDAService);
			RollbackTransaction(OrderDAService);
			RollbackTransaction(ProductionDAService);
			RollbackTransaction(AttachmentDAService);
			RollbackTransaction(MeasurementDAService);
			RollbackTransaction(ExchangeDAService);
		}

		/// <summary>
		/// Helper function for invoking ProgressCallback.
		/// </summary>
		/// <param name="percentsDone">Percents done.</param>
		/// <returns>Not interrupt flag.</returns>
		/// <remarks>
		/// The method is a NO-OP if the ProgressCallback is NULL.
		/// </remarks>
		public bool Progress(int percentsDone)
		{
			// With no callback the operation is never interrupted, so true means keep going.
			if (ProgressCallback == null)
			{
				return true;
			}

			return ProgressCallback(percentsDone);
		}

		/// <summary>
		/// Updates the progress status while fetching a list of records from a table using the current
		/// data connection.
		/// </summary>
		/// <param name="processedRecords">The processed records.</param>
		/// <param name="totalRecords">The total records.</param>
		/// <returns>Not interrupt flag.</returns>
		public bool Progress(int processedRecords, int totalRecords)
		{
			// Integer percentage, e.g. 37 of 200 gives 3700 / 200 = 18. A totalRecords of zero
			// throws DivideByZeroException, and processedRecords above about 21.4 million
			// overflows the multiplication by 100.
			return Progress(processedRecords * 100 / totalRecords);
		}

		/// <summary>
		/// Updates the progress status while fetching a list of records from a table using the current
		/// data connection.
		/// </summary>
		/// <param name="processedRecords">The processed records.</param>
		/// <param name="totalRecords">The total records.</param>
		/// <returns>Not interrupt flag.</returns>
		public bool Progress(uint processedRecords, uint totalRecords)
		{
			// Unsigned arithmetic: 5 of 8 gives 500 / 8 = 62. A zero total throws, and
			// processedRecords above about 42.9 million wraps before the division.
			return Progress((int)((processedRecords * 100U) / totalRecords));
		}

		/// <summary>
		/// Updates the progress status while fetching a list of records from a table using the current
		/// data connection.
		/// </summary>
		/// <param name="processedRecords">The processed records.</param>
		/// <param name="totalRecords">The total records.</param>
		/// <returns>Not interrupt flag.</returns>
		public bool Progress(long processedRecords, long totalRecords)
		{
			// Long arithmetic avoids the int overflow for large counts; a zero total still throws,
			// and the result is cast back to int.
			return Progress((int)((processedRecords * 100) / totalRecords));
		}

		/// <summary>
		/// Updates the progress status while fetching a list of records from a table using the current
		/// data connection.
		/// </summary>
		/// <param name="processedRecords">The processed records.</param>
		/// <param name="totalRecords">The total records.</param>
		/// <returns>Not interrupt flag.</returns>
		public bool Progress(ulong processedRecords, ulong totalRecords)
		{
			// Same as the other overloads with ulong, where a zero total throws
			// DivideByZeroException.
			return Progress((int)((processedRecords * 100UL) / totalRecords));
		}

		/// <summary>
		/// Resolves all services using the given IServiceContainer. 
		/// </summary>
		/// <param name="container">The container.</param>
		/// <returns><b>true</b> if all services are not null after resolving; otherwise <b>false</b>.</returns>
		[System.Obsolete("", true)]
		public virtual bool ResolveServices(Prism.Ioc.IContainerProvider container)
		{
			// Only services that are still null are resolved, so values assigned earlier are kept
			// rather than replaced from the container.
			if (ClientDAService == null) ClientDAService = Common.Prism.Modularity.IocExtensions.TryResolve<IClientDAService>(container);
			if (OrderDAService == null) OrderDAService = Common.Prism.Modularity.IocExtensions.TryResolve<IOrderDAService>(container);
			if (ProductionDAService == null) ProductionDAService = Common.Prism.Modularity.IocExtensions.TryResolve<IProductionDAService>(container);
			if (AttachmentDAService == null) AttachmentDAService = Common.Prism.Modularity.IocExtensions.TryResolve<IAttachmentDAService>(container);
			if (MeasurementDAService == null) MeasurementDAService = Common.Prism.Modularity.IocExtensions.TryResolve<IMeasurementDAService>(container);
			if (ExchangeDAService == null) ExchangeDAService = Common.Prism.Modularity.IocExtensions.TryResolve<IExchangeDAService3>(container);
			if (SearchService == null) SearchService = Common.Prism.Modularity.IocExtensions.TryResolve<ISearchService2>(container);

			// True only when every service, including SearchService, ended up non-null.
			return
				(ClientDAService != null) &&
				(OrderDAService != null) &&
				(ProductionDAService != null) &&
				(AttachmentDAService != null) &&
				(MeasurementDAService != null) &&
				(ExchangeDAService != null) &&
				(SearchService != null);
		}

		/// <summary>
		/// Begins a new transaction using default isolation level.
		/// </summary>
		protected static void BeginTransaction(ITransactionManager manager)
		{
			// A null manager is skipped silently so optional services need no guard at the call
			// sites.
			if (manager != null) manager.BeginTransaction();
		}

		/// <summary>
		/// Begins a new transaction using specific isolation level.
		/// </summary>
		protected static void BeginTransaction(ITransactionManager manager, System.Data.IsolationLevel isolationLevel)
		{
			if (manager != null) manager.BeginTransaction(isolationLevel);
		}

		/// <summary>
		/// Commit the current transaction.
		/// </summary>
		protected static void CommitTransaction(ITransactionManager manager)
		{
			if (manager != null) manager.CommitTransaction();
		}

		/// <summary>
		/// Rollbacks the current transaction.
		/// </summary>
		protected static void RollbackTransaction(ITransactionManager manager)
		{
			if (manager != null) manager.RollbackTransaction();
		}
	}
}
