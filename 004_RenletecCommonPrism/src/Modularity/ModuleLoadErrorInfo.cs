using System;
using global::Prism.Modularity;

namespace Renletec.Common.Prism.Modularity
{
    /// <summary>
    /// A module that could not be loaded, and why.
    /// </summary>
    public class ModuleLoadErrorInfo
    {
        public ModuleLoadErrorInfo(LoadModuleCompletedEventArgs e)
        {
            ModuleName = e.ModuleInfo.ModuleName;
            Error = e.Error;
        }

        public string ModuleName { get; private set; }

        public Exception Error { get; private set; }
    }
}
