/*
 * Describes one installable package: an integer id paired with its Burn package and feature ids,
 * plus an optional description, upgrade code and version. It also holds two delegates that callers
 * assign later, one to build a PackageInfo and one to build a ComponentViewModel for the package.
 */
using Renletec.BA.Common.ViewModels;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System;

namespace Renletec.BA.Common.Packaging
{
    public class PackageDescriptor
    {
        /// <summary>
        /// Short form for packages without metadata: the description becomes an empty string and
        /// the upgrade code Guid.Empty.
        /// </summary>
        public PackageDescriptor(int packageId, string burnPackageId, string burnFeatureId)
        {
            PackageId = packageId;
            BurnPackageId = burnPackageId;
            BurnFeatureId = burnFeatureId;
            Description = string.Empty;
            UpgradeCode = Guid.Empty;
            Version = null;
        }

        public PackageDescriptor(int packageId, string burnPackageId, string burnFeatureId, string description, Guid upgradeCode)
        {
            PackageId = packageId;
            BurnPackageId = burnPackageId;
            BurnFeatureId = burnFeatureId;
            Description = description;
            UpgradeCode = upgradeCode;
            Version = null;
        }
        public int PackageId { get; private set; }
        public string BurnPackageId { get; private set; }
        public string BurnFeatureId { get; private set; }
        public string Description { get; private set; }
        public Guid UpgradeCode { get; private set; }
        /// <summary>
        /// After construction only Version, Builder and ViewModelBuilder can be changed, and
        /// Version starts as null in both constructors.
        /// </summary>
        public Version Version { get; set; }
        public Func<object, PackageInfo> Builder { get; set; }
        public Func<int, PackageState, StateViewModel, ComponentViewModel> ViewModelBuilder { get; set; }
    }
}
