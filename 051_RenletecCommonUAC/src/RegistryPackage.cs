using System;
using Microsoft.Win32;

namespace Renletec.Common.UAC
{
    /// <summary>
    /// A value or key of HKEY_LOCAL_MACHINE to write or delete. The key name is given without the
    /// hive; the server opens it under HKLM.
    /// </summary>
    [Serializable]
    public class RegistryPackage : DataPackage
    {
        public RegistryPackage(string keyName, string valueName) : base(UacOperations.NotSet)
        {
            KeyName = keyName;
            ValueName = valueName;
        }

        public string KeyName { get; private set; }

        public string ValueName { get; private set; }

        public RegistryValueKind ValueKind { get; set; }

        public object Value { get; set; }
    }
}
