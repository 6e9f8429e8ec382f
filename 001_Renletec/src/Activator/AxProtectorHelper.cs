/*
 * Interprets the codes and parameter dictionaries that AxProtector passes to its callbacks. Codes
 * are split into warnings and errors, and each code maps to a default dialog result that decides
 * whether startup continues. Extension methods read typed values and license entries out of the
 * parameter dictionary, falling back to defaults or empty lists when data is missing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Renletec.Activator
{
    /// <summary>
    /// Helper to handle AxProtector callbacks and generate activation errors and warnings
    /// </summary>
    internal static class AxProtectorHelper
    {
        public const int E_AX_NOLICENSE             = 0;
        public const int E_AX_VERSION_TOO_OLD       = 100000;
        public const int S_AX_EXPIRATION_WARNING    = 100001;
        public const int S_AX_COUNTER_WARNING       = 100002;
        public const int E_AX_GENERAL_ERROR         = 100004;
        public const int E_AX_CERTIFIEDTIME         = 100006;
        public const int S_AX_CERTIFIEDTIME_WARNING = 100007;
        public const int S_AX_USAGEPERIOD_WARNING   = 100008;
        public const int E_AX_TIMEDIFFERENCE        = 100009;
        public const int E_AX_RUNTUMECHECK          = 100011;


        /// <summary>
        /// Any code that is not one of the four warning codes counts as an error, including
        /// E_AX_NOLICENSE (0) and codes not declared here.
        /// </summary>
        public static bool IsError(int axError)
        {
            return !IsWarning(axError);
        }


        public static bool IsWarning(int axError)
        {
            return S_AX_EXPIRATION_WARNING    == axError
                || S_AX_COUNTER_WARNING       == axError
                || S_AX_CERTIFIEDTIME_WARNING == axError
                || S_AX_USAGEPERIOD_WARNING   == axError;
        }

        /// <summary>
        /// Warnings and E_AX_CERTIFIEDTIME let startup continue with OK; every other code yields
        /// Cancel, which the callers treat as terminating the application.
        /// </summary>
        public static DialogResult GetDefaultResult(int axError)
        {
            if (IsWarning(axError))
                return DialogResult.OK;

            if (E_AX_CERTIFIEDTIME == axError)
                return DialogResult.OK;

            return DialogResult.Cancel;
        }

        /// <summary>
        /// Only an object whose runtime type is exactly List&lt;Dictionary&lt;string,
        /// object&gt;&gt; is accepted; any other type, or null, yields an empty list, and null
        /// entries are skipped.
        /// </summary>
        public static List<AxLicense> ConvertLicenseList(object input)
        {
            var ret = new List<AxLicense>();
            if (input is List<Dictionary<string, object>>)
            {
                foreach (var item in (List<Dictionary<string, object>>)input)
                {
                    if (item != null)
                        ret.Add(new AxLicense(item));
                }
            }
            return ret;
        }


        /// <summary>
        /// "Licenses" takes precedence: if that key exists, "License" is never consulted, even when
        /// "Licenses" holds an unusable value and converts to an empty list.
        /// </summary>
        public static List<AxLicense> GetLicenseList(this Dictionary<string, object> axParams)
        {
            if (axParams == null)
                return new List<AxLicense>();
                
            object value;
            if (axParams.TryGetValue("Licenses", out value))
            {
                return ConvertLicenseList(value);
                
            }
            
            var license = new List<AxLicense>();
            if (axParams.TryGetValue("License", out value))
            {
                // The single "License" value must be a dictionary, since the cast and the
                // AxLicense constructor read it directly.
                license.Add(new AxLicense((Dictionary<string, object>)value));
            }        
            return license;
        }
        
        
        public static Version GetInstalledVersion(this Dictionary<string, object> axParams)
        {
            return GetValue<Version>(axParams, "InstalledVersion");
        }

        public static Version GetRequiredVersion(this Dictionary<string, object> axParams)
        {
            return GetValue<Version>(axParams, "RequiredVersion");            
        }

        public static string GetProtectionSystem(this Dictionary<string, object> axParams)
        {
            return GetValue<string>(axParams, "CopyProtectionSystem");            
        }

        public static DateTime GetExpirationTime(this Dictionary<string, object> axParams)
        {
            return GetValue<DateTime>(axParams, "ExpirationTime");
        }

        public static DateTime GetCertifiedTime(this Dictionary<string, object> axParams)
        {
            return GetValue<DateTime>(axParams, "CertifiedTime");
        }

        public static int GetUnitCounter(this Dictionary<string, object> axParams)
        {
            return GetValue<int>(axParams, "UnitCounter");
        }

        /// <summary>
        /// A null dictionary or missing key returns default(T), e.g. DateTime.MinValue for a
        /// missing "ExpirationTime" or 0 for "UnitCounter"; a value of another type makes the cast
        /// throw.
        /// </summary>
        public static T GetValue<T>(this Dictionary<string, object> axParams, string keyName)
        {
            if (axParams == null || !axParams.ContainsKey(keyName))
                return default(T);
            return (T)axParams[keyName];
        }
    }
}
