/*
 * Maps each application folder kind to a registry-style key name, a relative subfolder and a
 * default absolute path. ToDefaultFolder builds on the other members: IsWorkgroupFolder picks
 * either the public documents folder or the personal documents folder, the entry assembly's
 * product name is appended, and then ToFolderName's subpath is added if there is one. Both switch
 * maps must cover every distinct enum value, because any other value, such as an integer cast to
 * AppFolder, throws ArgumentException.
 */
using System;
using System.IO;
using System.Reflection;

namespace Renletec.Common.Params;

/// <summary>
/// The last five members are aliases that share numeric values with earlier members, so they fall
/// into the same switch arms and need no entries of their own; for example, ImportData maps to key
/// DataImport and folder Exchange\Import.
/// </summary>
public enum AppFolder
{
	ModelImport,
	ModelExport,
	ShapesPersonal,
	ShapesWorkgroup,
	BlocksPersonal,
	BlocksWorkgroup,
	PresetsPersonal,
	PresetsWorkgroup,
	CTablesPersonal,
	CTablesWorkgroup,
	ClientPhoto,
	AttachmentClient,
	AttachmentOrder,
	AttachmentModel,
	DataImport,
	DataExport,
	HardwareConfig,
	ReportsPersonal,
	ReportsWorkgroup,
	ReportsExport,
	MillCenterRegInfo,
	MillCenterExport,
	Overlay2D,
    MeshImport,
	MeshExport,
	V_Spike,
	ImportData = DataImport,
	Export = DataExport,
	ExportTemp = MeshExport,
	MillImports = MillCenterExport,
	DefaultExport = ReportsExport,
}

public static class AppFolderExtensions
{
    /// <summary>
    /// Five members return true, and no alias matches, because none of the aliases shares a value
    /// with a workgroup member.
    /// </summary>
    public static bool IsWorkgroupFolder(this AppFolder value) =>
		AppFolder.ShapesWorkgroup == value
		|| AppFolder.BlocksWorkgroup == value
		|| AppFolder.PresetsWorkgroup == value
		|| AppFolder.CTablesWorkgroup == value
		|| AppFolder.ReportsWorkgroup == value;

	public static string ToKeyName(this AppFolder value) => value switch
	{
		AppFolder.ModelExport => "ModelExport",
		AppFolder.ModelImport => "ModelImport",
		AppFolder.ShapesPersonal => "Shapes",
		AppFolder.ShapesWorkgroup => "ShapesWorkgroup",
		AppFolder.BlocksPersonal => "Blocks",
		AppFolder.BlocksWorkgroup => "BlocksWorkgroup",
		AppFolder.PresetsPersonal => "Presets",
		AppFolder.PresetsWorkgroup => "PresetsWorkgroup",
		AppFolder.CTablesPersonal => "CTables",
		AppFolder.CTablesWorkgroup => "CTablesWorkgroup",
		AppFolder.ClientPhoto => "ClientPhoto",
		AppFolder.AttachmentClient => "ClientAttachments",
		AppFolder.AttachmentOrder => "OrderAttachments",
		AppFolder.AttachmentModel => "ModelAttachments",
		AppFolder.DataImport => "DataImport",
		AppFolder.DataExport => "DataExport",
		AppFolder.HardwareConfig => "HardwareConfig",
		AppFolder.ReportsPersonal => "Reports",
		AppFolder.ReportsWorkgroup => "ReportsWorkgroup",
		AppFolder.ReportsExport => "ReportsExport",
		AppFolder.MillCenterRegInfo => "MCRegInfo",
		AppFolder.MillCenterExport => "MCExport",
        AppFolder.Overlay2D => "Overlay2D",
		AppFolder.MeshImport => "STLImport",
		AppFolder.MeshExport => "STLExport",
		AppFolder.V_Spike => "VSpike",
		_ => throw new ArgumentException($"Unknown application folder {value}")
	};

    /// <summary>
    /// Null means the folder is the product root itself; the three attachment kinds share one
    /// Attachments subfolder but keep distinct key names.
    /// </summary>
    public static string?	ToFolderName(this AppFolder value) => value switch
	{
		AppFolder.ModelExport	=> @"Exchange\Prefab_Model Export",
		AppFolder.ModelImport	=> @"Exchange\Model Import",
		AppFolder.ShapesPersonal	=> @"Library\User Shapes",
		AppFolder.ShapesWorkgroup	=> @"Library\Group Shapes",
		AppFolder.BlocksPersonal	=> @"Library\User Blocks",
		AppFolder.BlocksWorkgroup	=> @"Library\Group Blocks",
		AppFolder.PresetsPersonal	=> @"Library\User Presets",
		AppFolder.PresetsWorkgroup	=> @"Library\Group Presets",
		AppFolder.CTablesPersonal	=> @"ColorTables",
		AppFolder.CTablesWorkgroup	=> null,	// just the root
		AppFolder.ClientPhoto	=> "Photos",
		AppFolder.AttachmentClient	or AppFolder.AttachmentOrder	or AppFolder.AttachmentModel => "Attachments",
		AppFolder.DataImport	=> @"Exchange\Import",
		AppFolder.DataExport	=> @"Exchange\Export",
		AppFolder.HardwareConfig	=> "System",
		AppFolder.ReportsPersonal	=> @"Reports",
		AppFolder.ReportsWorkgroup	=> null,	// just the root
		AppFolder.ReportsExport	=> @"Reports\Report Exports",
		AppFolder.MillCenterRegInfo	=> @"System\ProductionCenter Registrations",
		AppFolder.MillCenterExport	=> @"Exchange\ProductionCenter Export",
		AppFolder.Overlay2D => @"2D Overlays",
		AppFolder.MeshImport => @"Exchange\STL-Import",
		AppFolder.MeshExport => @"Exchange\STL-Export",
		AppFolder.V_Spike => @"Exchange\V-Spike",
		_ => throw new ArgumentException($"Unknown application folder {value}")
	};

	/// <summary>
	/// Default path of a folder: <see cref="ToFolderName"/> below the user's documents folder of the
	/// product (the application service's UserDataFolder), or below the public documents folder of
	/// the product for workgroup folders (its CommonDocumentsFolder).
	/// </summary>
	public static string ToDefaultFolder(this AppFolder value)
	{
		// Without an entry assembly or a product attribute, the product is empty, and Path.Combine
		// then returns just the documents folder, so the path loses its product level.
		var product = Assembly.GetEntryAssembly()?.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? string.Empty;
		var root = Path.Combine(Environment.GetFolderPath(value.IsWorkgroupFolder() ? Environment.SpecialFolder.CommonDocuments : Environment.SpecialFolder.Personal), product);
		var name = value.ToFolderName();
		// Example: ShapesWorkgroup gives the common documents folder, then the product name, then
		// Library\Group Shapes, while ReportsWorkgroup stops at the product folder.
		return name == null ? root : Path.Combine(root, name);
	}
}
