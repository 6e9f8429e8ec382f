using System;

namespace Renletec.Common.Params
{
    public static class SettingsParams
	{
		/// <summary>
		/// Settings roots for the two products; GetVersionedRoot chooses between them.
		/// </summary>
		private const string kSettingsRootKey	= @"SOFTWARE\Taltefen\RENLETEC";
		private const string kSettingsSERootKey	= @"SOFTWARE\Taltefen\RALMELOR";

		public const string GeneralKey		= "General";
		public const string EngineKey		= "Engine";

		public const string FoldesKey		= "Folders";
		
		public const string LibrariesKey	= "Libraries";

		public const string TracingKey	= "Tracing";
		public const	string	Location	= "Location";

		public const string UILanguage	= "UILanguage";

		public const string ColorTable		= "CTable";

		/// <summary>
		/// Only the major version counts, e.g. version 3.7.2 of the SE product gives
		/// "SOFTWARE\Taltefen\RALMELOR\3.0"; any product ID other than TaltefenSE uses the RENLETEC
		/// root.
		/// </summary>
		public static string GetVersionedRoot(Guid productID, Version version)
		{
			var VersionedKey = productID == Products.Guids.TaltefenSE ? kSettingsSERootKey : kSettingsRootKey;
			return $@"{VersionedKey}\{version.Major}.0";
		}

	}
}
