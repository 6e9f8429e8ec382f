/*
 * Holds shared constants: a source ID, name stubs, import extension URIs, a birthdate stub and a
 * workflow Guid.
 */
using System;


namespace RalmeLor.Services
{
	public static class SEDataConstants
	{
		public const string kSourceID = "RALMELOR";
		public const string kFirstNameStub = "$RENLETEC$";
		public const string kLastNameStub = "$SE$";
		public const string kImportExtensionLegacyUri = "fifext://import/ralmelor";
		public const string kImportExtensionUri = "fifext://import/2023/ralmelor";
		/// <summary>
		/// These two are static readonly because C# does not allow DateTime or Guid values as
		/// const.
		/// </summary>
		public static readonly DateTime kBirthdateStub = DateTime.MinValue;
		public static readonly Guid kWorkflowSEMill = Guid.Empty;
	}
}
