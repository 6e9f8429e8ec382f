/*
 * Collects Burn log variable names for packages and later copies the files they point to into a
 * per-run folder under the shared Documents folder. AddWixLogVariables fills the list one package
 * at a time. CopyLogFiles then resolves each name through the engine. Both methods return without
 * doing anything on null input instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Renletec.Common.Utility;
using WixToolset.BootstrapperApplicationApi;

namespace Renletec.BA.Common.Packaging
{
	public static class LogManager
	{
		/// <summary>
		/// For package "App" this adds "WixBundleLog_App" and "WixBundleRollbackLog_App". Calling
		/// it twice with one id adds both names twice.
		/// </summary>
		public static void AddWixLogVariables(this IList<string> logList, string packageId)
		{
			if (logList is null || string.IsNullOrEmpty(packageId))
				return; // Silently ignore...

			// Perform lookups of WixBundleLog_<PackageId> and WixBundleRollbackLog_<PackageId>...
			logList.Add($"WixBundleLog_{packageId}");
			logList.Add($"WixBundleRollbackLog_{packageId}");
		}

		public static void CopyLogFiles(this IList<string> logList, IEngine engine, DateTime timestamp, string product)
		{
			if (logList is null || engine is null)
				return; // Silently ignore...

			// Install log files into the shared public documents...
			string dir = PathExtensions.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), new[] { "Taltefen", "Install Logs", product })
				.CreateTimeStamppedFileName(timestamp, null);
			if (!dir.EnsureDirectory())
				return; // Silent abort...

			// Names the engine doesn't define are skipped. A repeated name copies nothing new,
			// because CopyTo with overwrite false throws and the exception is swallowed.
			foreach (string id in logList.Where(s => engine.ContainsVariable(s)))
			{
				string path = engine.GetVariableString(id);
				if (File.Exists(path))
				{
					// Be quiet about any I/O failures...
					var source = new FileInfo(path);
					try
					{
						source.CopyTo(Path.Combine(dir, source.Name), false);
					}
					catch (Exception)
					{
					}
				}
			}
		}
	}
}
