using Microsoft.Win32;


namespace Renletec.Common.UAC.Client {
    /// <summary>
    /// Accessor on a registry key
    /// </summary>
    public sealed class RegistryServerLink : ServerLink {
        /// <summary>
        /// Access a registry key
        /// </summary>
        public RegistryServerLink(string keyName) {
            // The key name is passed unchanged in every package built by this link; nothing here
            // checks its form.
            Name = keyName;
        }

        /// <summary>
        /// Key name, like HKLM\Software\Microsoft ...
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Create or update a value
        /// </summary>
        /// <param name="valueName">Value name</param>
        /// <param name="value">Value of the data</param>
        /// <param name="valueKind">registry value kind</param>
        public void SetValue(string valueName, object value, RegistryValueKind valueKind) {
            // Value and kind are sent together, so the kind must match the value given.
            RegistryPackage package = new RegistryPackage(Name, valueName) {
                Operation = UacOperations.SetValue,
                ValueKind = valueKind,
                Value = value
            };
            Server.Send(package);
        }

        /// <summary>
        /// Delete a value, remove the specified value from this key if the key exists.
        /// </summary>
        /// <param name="valueName"></param>
        public void DeleteValue(string valueName) {
            RegistryPackage package = new RegistryPackage(Name, valueName) {
                Operation = UacOperations.DeleteValue,
            };
            Server.Send(package);
        }

        /// <summary>
        /// Delete the entire key, all children, and all their values
        /// </summary>
        public void DeleteKey() {
            // Deleting a key needs no value name; the key name alone identifies the target.
            RegistryPackage package = new RegistryPackage(Name, null) {
                Operation = UacOperations.DeleteKey,
            };
            // As with the other operations, a server-side error is rethrown by Send.
            Server.Send(package);
        }
        
    }

}
