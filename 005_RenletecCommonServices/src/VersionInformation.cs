using System;

namespace Renletec.Common.Services
{
    /// <summary>
    /// A named version, one line of the about box.
    /// </summary>
    public class VersionInformation
    {
        public VersionInformation(string name, Version version)
        {
            Name = name;
            Version = version;
        }

        public string Name { get; private set; }

        public Version Version { get; private set; }
    }
}
