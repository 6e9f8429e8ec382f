/*
 * Describes one bundle package the application manages. Its identity fields are fixed at
 * construction. Two settable delegates are added later: Plan turns a model and requested state
 * into a ManagedPackagePlan, and ViewModelBuilder produces the package's component view model.
 */
using System;
using Renletec.BA.Common.ViewModels;
using WixToolset.BootstrapperApplicationApi;

namespace Renletec.BA.Common.Packaging
{
	public class ManagedPackage
	{
		public ManagedPackage(string packageId, string featureId, string description, Guid upgradeCode)
		{
			PackageId = packageId;
			FeatureId = featureId;
			Description = description;
			UpgradeCode = upgradeCode;
		}

		public ManagedPackage(string packageId, string featureId)
			: this(packageId, featureId, string.Empty, Guid.Empty)
		{
		}

		public string PackageId { get; private set; }

		public string FeatureId { get; private set; }

		public string Description { get; private set; }

		public Guid UpgradeCode { get; private set; }

		/// <summary>
		/// Null until assigned, and while it is null PackageRepository.BuildPackage returns null
		/// for this package.
		/// </summary>
		public Func<object, RequestState, ManagedPackagePlan> Plan { get; set; }

		public Func<PackageState, StateViewModel, ComponentViewModel> ViewModelBuilder { get; set; }
	}
}
