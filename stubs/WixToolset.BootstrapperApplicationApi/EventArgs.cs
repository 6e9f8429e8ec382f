// Stand-in for WixToolset.BootstrapperApplicationApi (no registry serves it), written from the tree's
// callers (002): the arguments of the engine's events, with the members 002 reads or writes. The plain
// engine (Engine.cs) fills them and reads back what the application wrote (Cancel, State, Result,
// Action).
using System;
using System.Collections.Generic;

namespace WixToolset.BootstrapperApplicationApi
{
    public class CreateEventArgs : EventArgs
    {
        public IEngine Engine { get; internal set; }
        public IBootstrapperCommand Command { get; internal set; }
    }

    /// <summary>An event whose handler may stop the running phase by setting Cancel.</summary>
    public class CancellableEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }

    /// <summary>An event that reports the HRESULT of a finished step (negative on failure).</summary>
    public class StatusEventArgs : EventArgs
    {
        public int Status { get; internal set; }
    }

    public class DetectBeginEventArgs : EventArgs { }

    public class DetectCompleteEventArgs : StatusEventArgs { }

    public class DetectPackageCompleteEventArgs : StatusEventArgs
    {
        public string PackageId { get; internal set; }
        public PackageState State { get; internal set; }
    }

    public class DetectRelatedBundleEventArgs : EventArgs
    {
        public RelationType RelationType { get; internal set; }
    }

    public class DetectRelatedMsiPackageEventArgs : EventArgs
    {
        public string PackageId { get; internal set; }
    }

    public class PlanBeginEventArgs : EventArgs { }

    public class PlanCompleteEventArgs : StatusEventArgs { }

    /// <summary>State holds the engine's proposal; the state the handler leaves is planned.</summary>
    public class PlanPackageBeginEventArgs : EventArgs
    {
        public string PackageId { get; internal set; }
        public RequestState State { get; set; }
    }

    public class PlannedPackageEventArgs : EventArgs
    {
        public string PackageId { get; internal set; }
        public ActionState Execute { get; internal set; }
    }

    public class ApplyCompleteEventArgs : StatusEventArgs
    {
        public ApplyRestart Restart { get; internal set; }
    }

    /// <summary>Result TryAgain repeats the failed step; any other result fails the phase.</summary>
    public class ErrorEventArgs : EventArgs
    {
        public ErrorType ErrorType { get; internal set; }
        public int ErrorCode { get; internal set; }
        public string ErrorMessage { get; internal set; }
        public int UIHint { get; internal set; }
        public Result Recommendation { get; internal set; }
        public Result Result { get; set; }
    }

    public class ShutdownEventArgs : EventArgs
    {
        public BOOTSTRAPPER_SHUTDOWN_ACTION Action { get; set; }
    }

    public class ProgressEventArgs : CancellableEventArgs
    {
        public int OverallPercentage { get; internal set; }
    }

    public class ExecuteProgressEventArgs : CancellableEventArgs
    {
        public int ProgressPercentage { get; internal set; }
    }

    /// <summary>A Result of Cancel stops the execution.</summary>
    public class ExecuteMsiMessageEventArgs : EventArgs
    {
        public InstallMessage MessageType { get; internal set; }
        public IList<string> Data { get; internal set; }
        public int UIHint { get; internal set; }
        public string Message { get; internal set; }
        public Result Result { get; set; }
    }

    public class ExecutePackageBeginEventArgs : CancellableEventArgs
    {
        public string PackageId { get; internal set; }
        public bool ShouldExecute { get; internal set; }
        public ActionState Action { get; internal set; }
    }

    public class ExecutePackageCompleteEventArgs : StatusEventArgs
    {
        public string PackageId { get; internal set; }
    }

    public class CacheBeginEventArgs : CancellableEventArgs { }

    public class CacheCompleteEventArgs : StatusEventArgs { }

    public class CachePackageBeginEventArgs : CancellableEventArgs
    {
        public string PackageId { get; internal set; }
    }

    public class CachePackageCompleteEventArgs : StatusEventArgs { }

    public class CacheAcquireBeginEventArgs : CancellableEventArgs
    {
        public string PackageOrContainerId { get; internal set; }
    }

    public class CacheAcquireProgressEventArgs : CancellableEventArgs
    {
        public string PackageOrContainerId { get; internal set; }
        public int OverallPercentage { get; internal set; }
    }

    public class CacheAcquireCompleteEventArgs : StatusEventArgs { }

    public class CacheVerifyBeginEventArgs : CancellableEventArgs
    {
        public string PackageOrContainerId { get; internal set; }
    }

    public class CacheVerifyCompleteEventArgs : StatusEventArgs { }

    public class ExecuteBeginEventArgs : CancellableEventArgs { }

    public class ExecuteCompleteEventArgs : StatusEventArgs { }
}
