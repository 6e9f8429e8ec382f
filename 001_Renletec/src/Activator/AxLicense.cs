/*
 * Wraps one license entry reported by AxProtector as a dictionary, copying its firm, product and
 * feature codes and any optional error code and text into read-only properties.
 */
using System.Collections.Generic;

namespace Renletec.Activator
{

    internal class AxLicense
    {
        /// <summary>
        /// The four required keys must be present with exactly these boxed types, or the indexer or
        /// unboxing cast throws; a missing ErrorCode becomes 0 and a missing ErrorText becomes
        /// empty.
        /// </summary>
        public AxLicense(Dictionary<string, object> axLicense)
        {
            CopyProtectionSystem = (string) axLicense["CopyProtectionSystem"];
            FirmCode             = (uint) axLicense["FirmCode"];
            ProductCode          = (uint) axLicense["ProductCode"];
            FeatureCode          = (uint) axLicense["FeatureCode"];
            ErrorCode = axLicense.ContainsKey("ErrorCode") ? (int) axLicense["ErrorCode"] : 0;
            ErrorText = axLicense.ContainsKey("ErrorText") ? (string) axLicense["ErrorText"] : string.Empty;
        }

        public string CopyProtectionSystem { get; private set;}

        public uint FirmCode { get; private set;}

        public uint ProductCode { get; private set; }

        public uint FeatureCode { get; private set;}

        public int ErrorCode { get; private set;}

        public string ErrorText { get; private set;}

        public override string ToString()
        {
            // Produces "firm:product:feature (error) - text", e.g. "101852:101:0 (35) - " when no
            // ErrorText was given.
            return string.Format("{0}:{1}:{2} ({3}) - {4}", FirmCode, ProductCode, FeatureCode, ErrorCode, ErrorText);
        }
    }
}
