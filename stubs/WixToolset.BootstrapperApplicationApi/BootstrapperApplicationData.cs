// Stand-in for WixToolset.BootstrapperApplicationApi (no registry serves it), written from the tree's
// callers (002's BAApplication): the bundle data file the application reads at start. The plain engine
// reads its bundle from the same file. Its children, by local name:
//   WixBundleProperties  DisplayName, Version, LogPathVariable (default WixBundleLog)
//   Variable             Id, Value: the bundle's own variables (e.g. SpecialBuild)
//   WixPackageProperties Package, DisplayName, Version, PackageType (Msi, UpdateBundle, UpgradeBundle),
//                        PrereqPackage ("yes"): the packages, in the order the engine handles them
//   WixPayloadProperties Package, Name: a package's file, relative to the bundle's folder
//   WixBalCondition      Condition, Message: read by the application itself
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace WixToolset.BootstrapperApplicationApi
{
    public interface IPackageInfo
    {
        string DisplayName { get; }
        PackageType Type { get; }
        string Version { get; }
        bool PrereqPackage { get; }
    }

    public interface IBundleInfo
    {
        /// <summary>The variable holding the path of the bundle's log.</summary>
        string LogVariable { get; }

        IDictionary<string, IPackageInfo> Packages { get; }
    }

    public class BootstrapperApplicationData
    {
        private const string DefaultFileName = "BootstrapperApplicationData.xml";

        /// <summary>Reads BootstrapperApplicationData.xml beside this assembly.</summary>
        public BootstrapperApplicationData()
            : this(Path.Combine(Path.GetDirectoryName(typeof(BootstrapperApplicationData).Assembly.Location), DefaultFileName))
        {
        }

        public BootstrapperApplicationData(string path)
        {
            BADataFile = new FileInfo(path);
            var root = XElement.Load(BADataFile.FullName);
            IEnumerable<XElement> Children(string name) => root.Elements().Where(e => e.Name.LocalName == name);

            var bundle = Children("WixBundleProperties").FirstOrDefault();
            DisplayName = (string)bundle?.Attribute("DisplayName") ?? string.Empty;
            Version = (string)bundle?.Attribute("Version") ?? "0.0.0.0";
            Variables = Children("Variable").ToDictionary(e => (string)e.Attribute("Id"), e => (string)e.Attribute("Value") ?? string.Empty);
            Payloads = Children("WixPayloadProperties").ToDictionary(e => (string)e.Attribute("Package"), e => (string)e.Attribute("Name"), StringComparer.OrdinalIgnoreCase);
            PackageOrder = Children("WixPackageProperties").Select(e => new PackageInfo(e)).ToList();
            Bundle = new BundleInfo((string)bundle?.Attribute("LogPathVariable") ?? "WixBundleLog",
                PackageOrder.ToDictionary(p => p.Id, p => (IPackageInfo)p));
        }

        public FileInfo BADataFile { get; }

        public IBundleInfo Bundle { get; }

        internal string DisplayName { get; }

        internal string Version { get; }

        internal Dictionary<string, string> Variables { get; }

        /// <summary>Package id to the payload's file name.</summary>
        internal Dictionary<string, string> Payloads { get; }

        internal List<PackageInfo> PackageOrder { get; }

        private sealed class BundleInfo : IBundleInfo
        {
            public BundleInfo(string logVariable, IDictionary<string, IPackageInfo> packages)
            {
                LogVariable = logVariable;
                Packages = packages;
            }

            public string LogVariable { get; }

            public IDictionary<string, IPackageInfo> Packages { get; }
        }

        internal sealed class PackageInfo : IPackageInfo
        {
            public PackageInfo(XElement e)
            {
                Id = (string)e.Attribute("Package");
                DisplayName = (string)e.Attribute("DisplayName");
                Version = (string)e.Attribute("Version");
                Type = (PackageType)Enum.Parse(typeof(PackageType), (string)e.Attribute("PackageType") ?? nameof(PackageType.Msi));
                PrereqPackage = (string)e.Attribute("PrereqPackage") == "yes";
            }

            public string Id { get; }

            public string DisplayName { get; }

            public PackageType Type { get; }

            public string Version { get; }

            public bool PrereqPackage { get; }
        }
    }
}
