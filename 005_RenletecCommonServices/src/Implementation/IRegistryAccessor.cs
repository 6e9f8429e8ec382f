/*
 * Per-type conversion between a value of T and a named registry value.
 */
using Microsoft.Win32;

namespace Renletec.Common.Services.Implementation
{
    interface IRegistryAccessor<T>
    {
        void Write(RegistryKey key, string valueName, T value);
        T Read(RegistryKey key, string valueName, T defaultValue);
    }
}
