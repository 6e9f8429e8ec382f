/*
 * Holds the requested state for one managed package together with three string dictionaries. The
 * dictionaries start empty and are filled by whoever builds the plan.
 */
using System.Collections.Generic;
using WixToolset.BootstrapperApplicationApi;

namespace Renletec.BA.Common.Packaging
{
	public class ManagedPackagePlan
	{
		/// <summary>
		/// Looks the package up in PackageRepository, so an unregistered id leaves Package null.
		/// </summary>
		public ManagedPackagePlan(string packageId, RequestState requestState)
			: this(PackageRepository.FindPackage(packageId), requestState)
		{
		}

		public ManagedPackagePlan(ManagedPackage package, RequestState requestState)
		{
			Package = package;
			RequestState = requestState;
		}

		public ManagedPackage Package { get; private set; }

		public RequestState RequestState { get; set; }

		public Dictionary<string, string> Variables { get; } = new Dictionary<string, string>();

		public Dictionary<string, string> LocalizationTransforms { get; } = new Dictionary<string, string>();

		public Dictionary<string, string> LocalizationVariables { get; } = new Dictionary<string, string>();
	}
}
