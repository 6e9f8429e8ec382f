using System;

namespace Renletec.Common.Prism.Modularity
{
    /// <summary>
    /// A resource dictionary the module's views need, merged into the application's resources
    /// when the module starts.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ModuleResourceAttribute : Attribute
    {
        public ModuleResourceAttribute(string resourceUri)
        {
            ResourceUri = resourceUri;
        }

        public string ResourceUri { get; private set; }
    }
}
