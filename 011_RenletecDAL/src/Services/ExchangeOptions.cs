using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

using BLToolkit.Reflection;
using Renletec.Common;

namespace Renletec.DAL.Services
{
	/// <summary>
	/// Bit flags; export and import options can be combined.
	/// </summary>
	[Flags]
	public enum ExchangeOptions
	{
		None = 0,
		ExportProductions = 0x1,
		ExportAttachments = 0x2,
		ImportProductions = 0x4,
		ImportAttachments = 0x8,

		/// <summary>
		/// Options the import extensions name; no reader in this version acts on them.
		/// </summary>
		ExportDeleted = 0x10,
		ExportLegacyConfigurations = 0x20,
		SaveTechnician = 0x40,
		IgnoreOrders = 0x80,
		DoNotOverwriteExisting = 0x100,

		IgnoreAttachments = ImportAttachments,
		DoNotImportAttachments = ImportAttachments,
		SaveProduction = ImportProductions,
	}
}
