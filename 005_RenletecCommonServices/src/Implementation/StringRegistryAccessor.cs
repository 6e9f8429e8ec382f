/*
 * Stores string, Guid and char settings as REG_SZ registry values. The Guid and char overloads
 * turn their value into text and call the string Write and Read, so the string read alone decides
 * which stored kinds count, and the typed overloads only parse or pick from the text it returns.
 */
using System;
using Microsoft.Win32;
using Renletec.Common.UAC.Client;

namespace Renletec.Common.Services.Implementation
{
    class StringRegistryAccessor : IRegistryAccessor<string>, IRegistryAccessor<Guid>, IRegistryAccessor<char>
    {
        #region IRegistryAccessor<string> Members

        public void Write(RegistryKey key, string valueName, string value)
        {
            key.SetValue(valueName, value, RegistryValueKind.String);
        }

        public string Read(RegistryKey key, string valueName, string defaultValue)
        {
            RegistryValueKind valueKind = key.GetValueKind(valueName);

            // Only String and ExpandString kinds are read; any other kind under the same name,
            // such as a DWord, yields the default. GetValue expands environment variables in
            // ExpandString data.
            if (valueKind == RegistryValueKind.String || valueKind == RegistryValueKind.ExpandString)
            {
                return (string)key.GetValue(valueName, defaultValue);
            }
            else
            {
                return defaultValue;
            }
        }

        #endregion

        #region IRegistryAccessor<Guid> Members

        public void Write(RegistryKey key, string valueName, Guid value)
        {
            // The B format writes braces, as in {xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx}.
            Write(key, valueName, value.ToString("B"));
        }

        public Guid Read(RegistryKey key, string valueName, Guid defaultValue)
        {
            // The default goes in as text, so a non-string stored kind comes back as that text and
            // parses to the default itself.
            string storedString = Read(key, valueName, defaultValue.ToString("B"));

            if (string.IsNullOrWhiteSpace(storedString))
            {
                return defaultValue;
            }

            Guid parsedGuid;
            if (!Guid.TryParse(storedString, out parsedGuid))
            {
                return defaultValue;
            }

            return parsedGuid;
        }

        #endregion

        #region IRegistryAccessor<char> Members

        public void Write(RegistryKey key, string valueName, char value)
        {
            Write(key, valueName, value.ToString());
        }

        public char Read(RegistryKey key, string valueName, char defaultValue)
        {
            string storedString = Read(key, valueName, defaultValue.ToString());

            if (string.IsNullOrEmpty(storedString))
            {
                return defaultValue;
            }
            else
            {
                // Only the first character is kept, so stored "abc" reads as 'a'.
                return storedString[0];
            }
        }

        #endregion
    }
}
