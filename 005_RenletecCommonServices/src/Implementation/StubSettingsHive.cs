/*
 * Settings hive that keeps nothing: writes and Flush do nothing, every read returns the caller's
 * default, and existence checks and deletes report false. Read needs no accessor for T, so any
 * type is accepted.
 */
namespace Renletec.Common.Services.Implementation
{
    public class StubSettingsHive : ISettingsHive
    {
        #region ISettingsHive Members

        public void Write<T>(string valueKey, string valueName, T value)
        {
        }

        public T Read<T>(string valueKey, string valueName, T defaultValue)
        {
            return defaultValue;
        }

        public bool ValueExists(string valueKey, string valueName)
        {
            return false;
        }

        public void Flush()
        {
        }

        public bool DeleteKey(string valueKey)
        {
            return false;
        }

        public bool DeleteValue(string valueKey, string valueName)
        {
            return false;
        }

        #endregion
    }
}
