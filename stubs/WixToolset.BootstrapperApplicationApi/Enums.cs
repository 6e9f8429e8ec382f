// Stand-in for WixToolset.BootstrapperApplicationApi (no registry serves it), written from the tree's
// callers (002): the enumerations, holding the members 002 names and the few the plain engine needs
// for itself (PackageState.Absent, RelationType.Downgrade, Display.Quiet, ErrorType.Windows,
// PackageType.Msi).
namespace WixToolset.BootstrapperApplicationApi
{
    public enum LaunchAction { Install, Uninstall, Modify, Repair, Layout, UpdateReplace, UpdateReplaceEmbedded }

    public enum RequestState { None, Present, Absent }

    public enum PackageState { Absent, Present, Superseded }

    public enum ActionState { None, Install, Uninstall }

    public enum ApplyRestart { None, RestartInitiated }

    public enum RelationType { None, Upgrade, Downgrade }

    public enum ResumeType { None, Suspend, RebootPending }

    public enum Display { Full, Passive, Embedded, Quiet }

    public enum Result { None, Ok, Cancel, Yes, No, TryAgain }

    public enum ErrorType { Windows, HttpServerAuth, HttpProxyAuth }

    public enum InstallMessage { ActionStart, Warning }

    public enum LogLevel { Verbose, Error }

    public enum BOOTSTRAPPER_SHUTDOWN_ACTION { None, Restart }

    public enum PackageType { Msi, UpdateBundle, UpgradeBundle }
}
