/*
 * Shared enumerations and constants of the data layer: entity actions with alias names, database
 * schemas, list kinds with stored codes, comment kinds, attachment scopes and rebind modes,
 * rollback results, role and order-copy bit flags, rule triggers and numeric workflow action
 * codes.
 */
namespace Renletec.DAL
{
	public enum EntityAction
	{
		Load,
		Save,
		Delete,

		Merge,
		GetList,
		New,
		Copy,
		Execute,
		Import,

		BlobBeginLoad,
		BlobEndLoad,

		// The names other parts throw with or filter the context events on.
		Loading = Load,
		CopyOrder = Copy,
		CancelProd = Execute,
		Created = Load,
		Saved = Save,
		Deleted = Delete,
		Copied = Copy,
		Changed = GetList,
		BatchFinish = New,
		Moved = Merge,
		Dependents = Merge,
		Insert = Merge,
		Unloaded = New,
		Update = Save,
		Refresh = Copy,
		Begin = New,
		Modified = Save,
		GroupEnd = Load,
		ClientAssigned = Load,
		ClientUnassigned = New,
		Initialized = New,
		RecordRemoved = Delete,
		BlobLoad = BlobBeginLoad,
		BlobUnload = BlobEndLoad,
	}

	public enum RenletecDatabaseSchema
	{
		Exchange,
		Geo,
		Main,
		Resources,
		Search,
		Service,
		Sync,
		Workflow,
	}

	public enum ListType
	{
		/// <summary>
		/// MapValue gives the code BLToolkit maps each member to and from. Codes 6 to 9, 11, 13 and
		/// 22 have no member here.
		/// </summary>
		[BLToolkit.Mapping.MapValue(1)]
		Salutation,

		[BLToolkit.Mapping.MapValue(2)]
		Title,

		[BLToolkit.Mapping.MapValue(3)]
		DeliveryAddress,

		[BLToolkit.Mapping.MapValue(4)]
		InsuranceType,

		[BLToolkit.Mapping.MapValue(5)]
		InsuranceCompany,

		[BLToolkit.Mapping.MapValue(10)]
		Responsible,

		[BLToolkit.Mapping.MapValue(12)]
		OrderKind,

		[BLToolkit.Mapping.MapValue(14)]
		AttPhysician,

		[BLToolkit.Mapping.MapValue(15)]
		ShoeState,

		[BLToolkit.Mapping.MapValue(16)]
		ShoeType,

		[BLToolkit.Mapping.MapValue(17)]
		ShoeSize,

		[BLToolkit.Mapping.MapValue(18)]
		ShoeManufacturer,

		[BLToolkit.Mapping.MapValue(19)]
		ShoeModel,

		[BLToolkit.Mapping.MapValue(20)]
		BlockType,

		[BLToolkit.Mapping.MapValue(21)]
		BlockCover,
		/// <summary>
		/// This is an alias of BlockCover with the same value and no MapValue of its own.
		/// </summary>
		Blockcover = BlockCover,

		[BLToolkit.Mapping.MapValue(23)]
		Inventory,

		[BLToolkit.Mapping.MapValue(24)]
		Prescreption,
	}

	public enum CommentType
	{
		GenericComment = 0,
		TrackNumber = 1000,
		Imported = 1001,
		MillCenterSend = 1002,
		ReproLink = 1003,
		PrintCenterSend = 1004,
	}

	public enum AttachmentListScope
	{
		All,
		Client,
		Order,
		Model,
	}

	public enum AttachmentRebindAction
	{
		Move,
		Copy,
	}

	public enum RollbackResult
	{
		Success = 0,
		SuccessNew = 1,
	}


	// DB role mapped to RenletecRole enum
	[System.Flags]
	public enum RenletecRole
	{
		/// <summary>
		/// Each role has one bit. DboOrAdmin is 12, so (role &amp; DboOrAdmin) != 0 tests for
		/// either role, while HasFlag(DboOrAdmin) needs both.
		/// </summary>
		User = 1 << 0,
		Sync = 1 << 1,
		Admin = 1 << 2,
		Dbo = 1 << 3,

		DboOrAdmin = Dbo | Admin,
	}

	[System.Flags]
	public enum CopyOrderFlags : ushort
	{
		Information      = 1 << 0,
		Delivery         = 1 << 1,
		Medical          = 1 << 2,
		Shoe             = 1 << 3,
		ProductionParams = 1 << 4,
		Geometry         = 1 << 5,
		Model            = 1 << 6,

		AllNoModel = Information | Delivery | Medical | Shoe | ProductionParams,
		All        = AllNoModel | Geometry | Model,
		CopyEverything = All,
	}

	public enum RuleTrigger
	{
		Never,
		Always,
		OnInsert,
		OnUpdate
	}

	public static class WorkflowActions
	{
		public const int None = 0;
		public const int Start = 1;
		public const int InProcess = 2;
		public const int Succeeded = 3;
		public const int Failed = 4;
		public const int Skip = 5;
		public const int Back = 6;
		public const int Send = 7;
		public const int ProductionNotPossible = 9;
		public const int Finish = 23;
		public const int SystemError = 24;
	}
}
