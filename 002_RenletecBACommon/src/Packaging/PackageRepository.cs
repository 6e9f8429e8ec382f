/*
 * Keeps a process-wide list of registered ManagedPackage objects, finds them by Burn package id,
 * and hands planning to a package's Plan delegate.
 */
using System.Collections.Generic;
using System.Linq;
using WixToolset.BootstrapperApplicationApi;

namespace Renletec.BA.Common.Packaging
{
	public static class PackageRepository
	{
		public static IEnumerable<ManagedPackage> Packages => kPackages;

		public static void RegisterPackage(ManagedPackage package)
		{
			if (package != null)
				kPackages.Add(package);
		}

		/// <summary>
		/// Matches with ordinal comparison, ignoring case. If one id is registered twice, the
		/// earliest registration wins. Returns null when nothing matches.
		/// </summary>
		public static ManagedPackage FindPackage(string burnPackageId)
		{
			return kPackages.Where(p => p.PackageId.Equals(burnPackageId, System.StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
		}

		public static ManagedPackagePlan BuildPackage(string packageId, object model, RequestState requestState)
		{
			var handler = FindPackage(packageId);
			if (handler != null && handler.Plan != null)
				return handler.Plan(model, requestState);

			return null;
		}

		static private readonly List<ManagedPackage> kPackages = new List<ManagedPackage>();
	}
}
