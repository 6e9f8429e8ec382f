// Stand-in for WixToolset.BootstrapperApplicationApi (no registry serves it), written from the tree's
// callers (002's BAApplication and view models): the application base with its engine events, the
// engine interface and the command line the engine hands over. Engine.cs holds the plain engine that
// raises these events.
using System;
using System.Collections.Generic;
using System.Linq;

namespace WixToolset.BootstrapperApplicationApi
{
    public interface IEngine
    {
        void Apply(IntPtr hwndParent);
        void CloseSplashScreen();
        bool ContainsVariable(string name);
        void Detect();
        bool EvaluateCondition(string condition);
        long GetVariableNumeric(string name);
        string GetVariableString(string name);
        string GetVariableVersion(string name);
        void Log(LogLevel level, string message);
        void Plan(LaunchAction action);
        void SetVariableString(string name, string value, bool formatted);
        int SendEmbeddedProgress(int progressPercentage, int overallPercentage);
        void Quit(int exitCode);
    }

    public interface IBootstrapperCommand
    {
        LaunchAction Action { get; }
        Display Display { get; }
        RelationType Relation { get; }
        ResumeType Resume { get; }
        string LayoutDirectory { get; }
    }

    /// <summary>
    /// The user interface an engine drives: the engine calls OnCreate, then Run on a thread of its
    /// own, and raises the events below while Detect, Plan and Apply run.
    /// </summary>
    public abstract class BootstrapperApplication
    {
        protected IEngine engine;

        private readonly Dictionary<Type, Delegate> m_handlers = new Dictionary<Type, Delegate>();

        protected internal abstract void Run();

        protected internal virtual void OnCreate(CreateEventArgs args)
        {
            engine = args.Engine;
        }

        public event EventHandler<DetectBeginEventArgs> DetectBegin { add => Add(value); remove => Remove(value); }
        public event EventHandler<DetectCompleteEventArgs> DetectComplete { add => Add(value); remove => Remove(value); }
        public event EventHandler<DetectPackageCompleteEventArgs> DetectPackageComplete { add => Add(value); remove => Remove(value); }
        public event EventHandler<DetectRelatedBundleEventArgs> DetectRelatedBundle { add => Add(value); remove => Remove(value); }
        public event EventHandler<DetectRelatedMsiPackageEventArgs> DetectRelatedMsiPackage { add => Add(value); remove => Remove(value); }
        public event EventHandler<PlanBeginEventArgs> PlanBegin { add => Add(value); remove => Remove(value); }
        public event EventHandler<PlanCompleteEventArgs> PlanComplete { add => Add(value); remove => Remove(value); }
        public event EventHandler<PlanPackageBeginEventArgs> PlanPackageBegin { add => Add(value); remove => Remove(value); }
        public event EventHandler<PlannedPackageEventArgs> PlannedPackage { add => Add(value); remove => Remove(value); }
        public event EventHandler<ApplyCompleteEventArgs> ApplyComplete { add => Add(value); remove => Remove(value); }
        public event EventHandler<ErrorEventArgs> Error { add => Add(value); remove => Remove(value); }
        public event EventHandler<ShutdownEventArgs> Shutdown { add => Add(value); remove => Remove(value); }
        public event EventHandler<ExecuteMsiMessageEventArgs> ExecuteMsiMessage { add => Add(value); remove => Remove(value); }
        public event EventHandler<ExecuteProgressEventArgs> ExecuteProgress { add => Add(value); remove => Remove(value); }
        public event EventHandler<ProgressEventArgs> Progress { add => Add(value); remove => Remove(value); }
        public event EventHandler<ExecutePackageBeginEventArgs> ExecutePackageBegin { add => Add(value); remove => Remove(value); }
        public event EventHandler<ExecutePackageCompleteEventArgs> ExecutePackageComplete { add => Add(value); remove => Remove(value); }
        public event EventHandler<CacheVerifyBeginEventArgs> CacheVerifyBegin { add => Add(value); remove => Remove(value); }
        public event EventHandler<CacheVerifyCompleteEventArgs> CacheVerifyComplete { add => Add(value); remove => Remove(value); }
        public event EventHandler<CacheAcquireBeginEventArgs> CacheAcquireBegin { add => Add(value); remove => Remove(value); }
        public event EventHandler<CacheAcquireCompleteEventArgs> CacheAcquireComplete { add => Add(value); remove => Remove(value); }
        public event EventHandler<CachePackageBeginEventArgs> CachePackageBegin { add => Add(value); remove => Remove(value); }
        public event EventHandler<CachePackageCompleteEventArgs> CachePackageComplete { add => Add(value); remove => Remove(value); }
        public event EventHandler<CacheAcquireProgressEventArgs> CacheAcquireProgress { add => Add(value); remove => Remove(value); }
        public event EventHandler<CacheBeginEventArgs> CacheBegin { add => Add(value); remove => Remove(value); }
        public event EventHandler<CacheCompleteEventArgs> CacheComplete { add => Add(value); remove => Remove(value); }
        public event EventHandler<ExecuteBeginEventArgs> ExecuteBegin { add => Add(value); remove => Remove(value); }
        public event EventHandler<ExecuteCompleteEventArgs> ExecuteComplete { add => Add(value); remove => Remove(value); }

        /// <summary>Calls the handlers of the event whose arguments are a <typeparamref name="T"/> and hands the arguments back.</summary>
        internal T Raise<T>(T args) where T : EventArgs
        {
            Delegate handlers;
            lock (m_handlers)
                m_handlers.TryGetValue(typeof(T), out handlers);
            (handlers as EventHandler<T>)?.Invoke(this, args);
            return args;
        }

        private void Add<T>(EventHandler<T> handler)
        {
            lock (m_handlers)
                m_handlers[typeof(T)] = Delegate.Combine(m_handlers.TryGetValue(typeof(T), out var h) ? h : null, handler);
        }

        private void Remove<T>(EventHandler<T> handler)
        {
            lock (m_handlers)
                if (m_handlers.TryGetValue(typeof(T), out var h))
                    m_handlers[typeof(T)] = Delegate.Remove(h, handler);
        }
    }

    public static class ManagedBootstrapperApplication
    {
        /// <summary>
        /// The start of a bootstrapper application's executable: runs it on the plain engine over the
        /// bundle data beside this assembly and the process's command line, and ends with the code it quit with.
        /// </summary>
        public static void Run(BootstrapperApplication application)
        {
            Environment.ExitCode = new Engine(new BootstrapperApplicationData(), Environment.GetCommandLineArgs().Skip(1).ToArray()).Run(application);
        }
    }
}
