using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

using BLToolkit.Reflection;
using Renletec.Common;
using Renletec.Common.ExtensionMethods;

namespace Renletec.DAL.Services
{
	/// <summary>
	/// Bit flags; export and import options can be combined.
	/// </summary>
	[Flags]
	public enum ExchangeOptions
	{
		ExportProductions = 0x1,
		ExportAttachments = 0x2,
		ImportProductions = 0x4,
		ImportAttachments = 0x8,
	}
}
