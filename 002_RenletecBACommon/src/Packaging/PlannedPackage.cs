/*
 * Pairs a package id with the action planned for it, plus an optional display name used when the
 * package is shown as text.
 */
using WixToolset.BootstrapperApplicationApi;

namespace Renletec.BA.Common.Packaging
{
	public class PlannedPackage
	{
		public PlannedPackage(string packageId, ActionState action)
		{
			PackageId = packageId;
			ExecAction = action;
			DisplayName = string.Empty;
		}

		public PlannedPackage(string packageId, ActionState action, string displayName)
		{
			PackageId = packageId;
			ExecAction = action;
			DisplayName = displayName;
		}

		public string PackageId { get; private set; }

		public string DisplayName { get; private set; }

		public ActionState ExecAction { get; private set; }

		/// <summary>
		/// Prefers the display name. ("Core", Uninstall) named "Core Tools" gives "Core Tools
		/// Uninstall". With a null or empty name it gives "Core Uninstall".
		/// </summary>
		public override string ToString()
		{
			if (string.IsNullOrEmpty(DisplayName))
				return $"{PackageId} {ExecAction}";
			return $"{DisplayName} {ExecAction}";
		}
	}
}
