using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Renletec.Common.Utility;
using Renletec.DAL.Xml;

namespace Renletec.DAL.Services
{
	/// <summary>
	/// The program's own exchange file (.fifdx): a zip of the metadata ("meta.xml") and, in the
	/// order of the locators written, each entity's exchange XML ("client/{uid}.xml",
	/// "order/{uid}.xml", "production/{uid}.xml", "measurement/{uid}.xml") beside its large objects
	/// of the same name (".photo"; ".geometry" and ".model"; ".mesh"; ".data"). The writer loads
	/// the entities through the context's data services; the reader imports clients, orders and
	/// measurements through the context's exchange service.
	/// </summary>
	public sealed class NativeExchangeFormat : IExchangeFormatReader, IExchangeFormatWriter
	{
		/// <summary>
		/// The native format's URI, Renletec.Infrastructure's SharedContracts.NativeDXFormatUri.
		/// </summary>
		public const string kUri = "renletec://formats/native";

		private const string kMeta = "meta.xml";
		private const string kClient = "client";
		private const string kOrder = "order";
		private const string kProduction = "production";
		private const string kMeasurement = "measurement";
		/// <summary>
		/// The version written into the metadata: that of the exchange schemas the entities follow.
		/// </summary>
		private static readonly Version kVersion = new Version(1, 3);

		public string Uri => kUri;
		public string FormatName => "RENLETEC DX";
		public string FileExtensions => "*.fifdx";

		public ExchangeStatistics Write(Stream archive, IEnumerable<ExchangeDataLocator> data, ExchangeMetaData meta, ExchangeContext context)
		{
			var locators = data.ToList();
			var stats = new ExchangeStatistics();
			meta.Version = kVersion;
			using (var zip = new ZipArchive(archive, ZipArchiveMode.Create, true))
			{
				AddEntry(zip, kMeta, meta);
				foreach (var locator in locators)
				{
					// A cancel through the progress callback ends the export without statistics.
					if (!context.Progress(stats.Processed, (uint)locators.Count))
					{
						return null;
					}
					Write(zip, locator, context, stats);
				}
			}
			context.Progress(100);
			return stats;
		}

		/// <summary>
		/// The counts are those of the entities' XML entries; a zip without metadata is no file of
		/// this format.
		/// </summary>
		public ExchangeArchiveInfo ReadArchiveInfo(Stream archive)
		{
			using (var zip = new ZipArchive(archive, ZipArchiveMode.Read, true))
			{
				var meta = new ExchangeMetaData();
				var entry = zip.GetEntry(kMeta) ?? throw new FileFormatException();
				using (var stream = entry.Open())
				{
					meta.ReadXml(stream);
				}
				var stats = new ExchangeStatistics
				{
					TotalClients = Count(zip, kClient),
					TotalOrders = Count(zip, kOrder),
					TotalProductions = Count(zip, kProduction),
					TotalMeasurements = Count(zip, kMeasurement),
				};
				return new ExchangeArchiveInfo(stats, meta);
			}
		}

		/// <summary>
		/// Imports in the order written, each entity with the conflict action of its kind; the last
		/// client and order imported are reported. Productions stay in the file.
		/// </summary>
		public ExchangeStatistics Read(Stream archive, ExchangeContext context)
		{
			var stats = ReadArchiveInfo(archive).Statistics;
			var actions = context.ConflictResolution;
			using (var zip = new ZipArchive(archive, ZipArchiveMode.Read, true))
			{
				foreach (var entry in zip.Entries.Where(e => e.FullName != kMeta && e.FullName.EndsWith(".xml", StringComparison.Ordinal)))
				{
					switch (entry.FullName.Substring(0, entry.FullName.IndexOf('/')))
					{
						case kClient:
							var client = ReadEntity<ClientEntity>(entry);
							context.ExchangeDAService.Import(client, ReadBlob(zip, entry, ".photo"), actions.ClientAction);
							stats.ProcessedClients++;
							stats.LastClient = client.Uid;
							break;
						case kOrder:
							var order = ReadEntity<OrderEntity>(entry);
							context.ExchangeDAService.Import(order, ReadBlob(zip, entry, ".geometry"), ReadBlob(zip, entry, ".model"), actions.OrderAction);
							stats.ProcessedOrders++;
							stats.LastOrder = order.Uid;
							break;
						case kMeasurement:
							context.ExchangeDAService.Import(ReadEntity<MeasurementEntity>(entry), ReadBlob(zip, entry, ".data"), actions.MeasurementAction);
							stats.ProcessedMeasurements++;
							break;
					}
				}
			}
			return stats;
		}

		private static void Write(ZipArchive zip, ExchangeDataLocator locator, ExchangeContext context, ExchangeStatistics stats)
		{
			if (locator.UidMeasurement is Guid measurement)
			{
				AddEntity<MeasurementEntity>(zip, kMeasurement, measurement, e => e.Load(measurement, context.MeasurementDAService),
					".data", s => context.MeasurementDAService.LoadData(measurement, s));
				stats.ProcessedMeasurements++;
			}
			else if (locator.UidProduction is Guid production)
			{
				AddEntity<ProductionEntity>(zip, kProduction, production, e => e.Load(production, context.ProductionDAService),
					".mesh", s => context.ProductionDAService.LoadMillMesh(production, s));
				stats.ProcessedProductions++;
			}
			else if (locator.UidOrder is Guid order)
			{
				AddEntity<OrderEntity>(zip, kOrder, order, e => e.Load(order, context.OrderDAService),
					".geometry", s => context.OrderDAService.LoadGeometry(order, s));
				AddBlob(zip, EntryName(kOrder, order, ".model"), s => context.OrderDAService.LoadModel(order, s));
				stats.ProcessedOrders++;
			}
			else
			{
				var client = locator.UidClient;
				AddEntity<ClientEntity>(zip, kClient, client, e => e.Load(client, context.ClientDAService),
					".photo", s => context.ClientDAService.LoadPhoto(client, s));
				stats.ProcessedClients++;
			}
		}

		private static string EntryName(string kind, Guid uid, string extension) => $"{kind}/{uid:N}{extension}";

		/// <summary>
		/// The entity as the service loads it, and its large object beside it.
		/// </summary>
		private static void AddEntity<T>(ZipArchive zip, string kind, Guid uid, Action<T> load, string blobExtension, Func<Stream, bool> loadBlob) where T : IXmlExchange
		{
			var entity = InstanceOf<T>.Create();
			load(entity);
			AddEntry(zip, EntryName(kind, uid, ".xml"), entity);
			AddBlob(zip, EntryName(kind, uid, blobExtension), loadBlob);
		}

		private static void AddEntry(ZipArchive zip, string name, IXmlExchange entity)
		{
			using (var stream = zip.CreateEntry(name).Open())
			{
				entity.WriteXml().Save(stream);
			}
		}

		/// <summary>
		/// A large object the service does not have, or an empty one, gets no entry.
		/// </summary>
		private static void AddBlob(ZipArchive zip, string name, Func<Stream, bool> load)
		{
			using (var blob = new MemoryStream())
			{
				if (load(blob) && blob.Length > 0)
				{
					blob.Position = 0;
					zip.AddFile(name, blob);
				}
			}
		}

		private static uint Count(ZipArchive zip, string kind)
		{
			return (uint)zip.Entries.Count(e => e.FullName.StartsWith(kind + "/", StringComparison.Ordinal) && e.FullName.EndsWith(".xml", StringComparison.Ordinal));
		}

		private static T ReadEntity<T>(ZipArchiveEntry entry) where T : IXmlExchange
		{
			var entity = InstanceOf<T>.Create();
			using (var stream = entry.Open())
			{
				entity.ReadXml(stream);
			}
			return entity;
		}

		/// <summary>
		/// The large object beside the entity's XML, or null when the file has none.
		/// </summary>
		private static Stream ReadBlob(ZipArchive zip, ZipArchiveEntry entry, string extension)
		{
			var blob = zip.GetEntry(Path.ChangeExtension(entry.FullName, extension));
			if (blob == null)
			{
				return null;
			}
			var stream = new MemoryStream();
			blob.Extract(stream);
			return stream;
		}
	}
}
