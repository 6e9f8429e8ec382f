/*
 * Per-type registry conversion that writes through a RegistryServerLink but reads from a plain
 * RegistryKey.
 */
using Renletec.Common.UAC.Client;
using Microsoft.Win32;

namespace Renletec.Common.Services.Implementation
{
    interface IElevatedRegistryAccessor<T>
    {
        void Write(RegistryServerLink key, string valueName, T value);
        T Read(RegistryKey key, string valueName, T defaultValue);
    }
}
