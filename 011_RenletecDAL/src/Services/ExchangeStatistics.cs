using System;

namespace Renletec.DAL.Services
{
	/// <summary>
	/// Structure used to collect statistics about an import/export.
	/// </summary>
	public class ExchangeStatistics
	{
		/// <summary>
		/// Gets or sets the total clients.
		/// </summary>
		public uint TotalClients { get; set; }

		/// <summary>
		/// Gets or sets the total orders.
		/// </summary>
		public uint TotalOrders { get; set; }

		/// <summary>
		/// Gets or sets the total productions.
		/// </summary>
		public uint TotalProductions { get; set; }
		
		/// <summary>
		/// Gets or sets the total attachments.
		/// </summary>
		public uint TotalAttachments { get; set; }

		/// <summary>
		/// Gets or sets the total measurements.
		/// </summary>
		public uint TotalMeasurements { get; set; }

		/// <summary>
		/// Gets or sets the total number of processed clients.
		/// </summary>
		public uint ProcessedClients { get; set; }

		/// <summary>
		/// Gets or sets the total number of processed orders.
		/// </summary>
		public uint ProcessedOrders { get; set; }
		
		/// <summary>
		/// Gets or sets the total number of processed productions.
		/// </summary>
		public uint ProcessedProductions { get; set; }

		/// <summary>
		/// Gets or sets the total number of processed attachments.
		/// </summary>
		public uint ProcessedAttachments { get; set; }

		/// <summary>
		/// Gets or sets the total number of processed measurements.
		/// </summary>
		public uint ProcessedMeasurements { get; set; }

		/// <summary>
		/// Gets or sets the total clients conflicted with the data on the destination.
		/// </summary>
		/// <remarks>
		/// This instance is valid only for import operations. It is not set by export statistics.
		/// </remarks>
		public uint ConflictedClients { get; set; }

		/// <summary>
		/// Gets or sets the total orders conflicted with the data on the destination.
		/// </summary>
		/// <remarks>
		/// This instance is valid only for import operations. It is not set by export statistics.
		/// </remarks>
		public uint ConflictedOrders { get; set; }
				
		/// <summary>
		/// Gets or sets the total attachments conflicted with the data on the destination.
		/// </summary>
		/// <remarks>
		/// This instance is valid only for import operations. It is not set by export statistics.
		/// </remarks>
		public uint ConflictedAttachments { get; set; }
		
		/// <summary>
		/// Gets or sets the total measurements conflicted with the data on the destination.
		/// </summary>
		/// <remarks>
		/// This instance is valid only for import operations. It is not set by export statistics.
		/// </remarks>
		public uint ConflictedMeasurements { get; set; }

		/// <summary>
		/// Gets or sets the total productions conflicted with the data on the destination.
		/// </summary>
		/// <remarks>
		/// This instance is valid only for import operations. It is not set by export statistics.
		/// </remarks>
		public uint ConflictedProductions { get; set; }

		/// <summary>
		/// Gets a value indicating the last processed client or null if no client has been processed yet.
		/// </summary>
		public Guid? LastClient { get; set; }

		/// <summary>
		/// Gets a value indicating the last processed order or null if no order has been processed yet.
		/// </summary>
		public Guid? LastOrder { get; set; }

		/// <summary>
		/// Gets the total number of entities processed (clients, orders, productions, attachments and measurements).
		/// </summary>
		public uint Total { get { return TotalClients + TotalOrders + TotalProductions + TotalAttachments + TotalMeasurements; } }

		/// <summary>
		/// Gets the number of processed entities (clients, orders, productions, attachments and measurements).
		/// </summary>
		public uint Processed { get { return ProcessedClients + ProcessedOrders + ProcessedProductions + ProcessedAttachments + ProcessedMeasurements; } }

		/// <summary>
		/// Gets the number of conflicted entities (clients, orders, productions, attachments and measurements).
		/// </summary>
		public uint Conflicted { get { return ConflictedClients + ConflictedOrders + ConflictedProductions + ConflictedAttachments + ConflictedMeasurements; } }

		/// <summary>
		/// Resets all counters.
		/// </summary>
		public void Clear()
		{
			// Conflict counters and the last processed identifiers are reset together with the
			// totals, so one instance can be reused across runs.
			TotalClients = 0;
			TotalOrders = 0;
			TotalProductions = 0;
			TotalAttachments = 0;
			TotalMeasurements = 0;

			ProcessedClients = 0;
			ProcessedOrders = 0;
			ProcessedProductions = 0;
			ProcessedAttachments = 0;
			ProcessedMeasurements = 0;

			// The Conflicted counters stay zero for exports, because only imports set them.
			ConflictedClients = 0;
			ConflictedOrders = 0;
			ConflictedProductions = 0;
			ConflictedAttachments = 0;
			ConflictedMeasurements = 0;

			// Null means no client or order has been processed yet.
			LastClient = null;
			LastOrder = null;
		}
	}
}
