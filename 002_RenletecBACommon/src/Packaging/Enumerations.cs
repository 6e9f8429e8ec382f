/*
 * Defines enums for the installer's lifecycle states and its numeric result codes. Each member is
 * given an explicit value.
 */
namespace Renletec.BA.Common.Packaging
{
    public enum InstallationState
    {
        Initializing = 0,
        DetectedAbsent = 1,
        DetectedPresent = 2,
        DetectedNewer = 3,
        Applying = 4,
        Applied = 5,
        Failed = 6,
        Layout = 7,
    }

    public enum ErrorCode
    {
        Success = 0,
        UserCancelled = 1223,
        InvalidCommandLine = 1639,
        BadConfiguration = 1610,
        PlatformUnsupported = 1633,
    }
}
