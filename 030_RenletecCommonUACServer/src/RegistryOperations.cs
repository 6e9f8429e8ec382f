/*
 * Applies writes and deletions under HKEY_LOCAL_MACHINE as a package describes them. Each method
 * returns the exception it caught, or null on success, so callers check the return value instead
 * of catching.
 */
namespace Renletec.Common.UAC.Server
{
    using System;
    using Microsoft.Win32;

    internal static class RegistryOperations
    {
        public static Exception ExecuteHKLMWrite(RegistryPackage package)
        {
            if (package == null)
            {
                return new ArgumentException();
            }

            try
            {
                // CreateSubKey opens the key for writing, creating it and any missing parent keys
                // if needed.
                using (var subKey = Registry.LocalMachine.CreateSubKey(package.KeyName))
                {
                    subKey.SetValue(package.ValueName, package.Value, package.ValueKind);
                }

                return null;
            }
            catch (Exception e)
            {
                return e;
            }
        }

        public static Exception ExecuteHKLMDeleteKey(RegistryPackage package)
        {
            if (package == null)
            {
                return new ArgumentException();
            }

            try
            {
                // Removes the key together with all of its subkeys; if the key does not exist, the
                // resulting ArgumentException is returned.
                Registry.LocalMachine.DeleteSubKeyTree(package.KeyName);

                return null;
            }
            catch (Exception e)
            {
                return e;
            }
        }

        public static Exception ExecuteHKLMDeleteValue(RegistryPackage package)
        {
            if (package == null)
            {
                return new ArgumentException();
            }

            try
            {
                // OpenSubKey yields null for a missing key, so the null-conditional call below
                // treats that case as success.
                using (var key = Registry.LocalMachine.OpenSubKey(package.KeyName, true))
                {
                    // This overload throws when the value is absent, and that exception is
                    // returned to the caller.
                    key?.DeleteValue(package.ValueName);
                }

                return null;
            }
            catch (Exception e)
            {
                return e;
            }
        }
    }
}
