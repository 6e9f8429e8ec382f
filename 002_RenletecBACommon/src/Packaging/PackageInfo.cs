/*
 * Holds per-package runtime data: the descriptor looked up by id through PackageRepository, the
 * requested Burn state, and two string dictionaries for ordinary and localization variables.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System.Collections.Generic;

namespace Renletec.BA.Common.Packaging
{
    public class PackageInfo
    {
        private readonly Dictionary<string, string> m_variables = new Dictionary<string, string>();
        private readonly Dictionary<string, string> m_locVariables = new Dictionary<string, string>();

        public PackageInfo(int packageId)
        {
            Descriptor = PackageRepository.FindPackageDescriptor(packageId);
        }

        public PackageDescriptor Descriptor { get; private set; }
        public RequestState RequestState { get; set; }
        /// <summary>
        /// Each dictionary is created once per instance and handed out directly, so callers fill it
        /// in place and cannot replace it.
        /// </summary>
        public IDictionary<string, string> Variables { get { return m_variables; } }
        public IDictionary<string, string> LocalizationVariables { get { return m_locVariables; } }
    }
}
