/*
 * Defines hardware scope names as const strings, which the compiler copies into calling
 * assemblies, so changing one requires rebuilding those callers.
 */
namespace Renletec.Common.Params
{
    public static class HardwareScopes
    {
		public const string kRTDigitizers   = "RT_Digitizers";
		public const string kCFGDigitizers  = "CFG_DigiDevices";
        public const string kRTCnc          = "RT_CncDevices";
		public const string kCFGCnc         = "CFG_CncDevices";
        public const string kRCDigitizers   = "RC_Digitizers";
        public const string kRTCamera2D     = "RT_Camera2D";
        public const string kRTScaner2D     = "RT_Scaner2D";
    }
}
