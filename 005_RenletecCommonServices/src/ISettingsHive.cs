/*
 * Contract for typed settings addressed by key and value name, where reads take a fallback default
 * and deletes report whether anything was removed.
 */
namespace Renletec.Common.Services
{
    public interface ISettingsHive
    {
        void Write<T>(string valueKey, string valueName, T value);
        T Read<T>(string valueKey, string valueName, T defaultValue);
        bool ValueExists(string valueKey, string valueName);
        void Flush();
        bool DeleteKey(string valueKey);
        bool DeleteValue(string valueKey, string valueName);
    }
}
