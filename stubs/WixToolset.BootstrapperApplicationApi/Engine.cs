// Stand-in for the WiX bootstrapper engine (Burn, a host program that can't be had here): a plain engine
// that drives a bootstrapper application. It reads its bundle from the application's data file
// (BootstrapperApplicationData.cs), runs the application (OnCreate, then Run on an STA thread), keeps
// the variables, evaluates conditions (Condition.cs), and runs Detect, Plan and Apply on a thread of its
// own, raising the application's events in their order. Its packages run no installer: Apply acquires
// each package's payload file from the bundle's folder (a layout copies it to the layout folder),
// records the package as present or absent, writes a log per package, and registers the bundle's
// version and present packages in a file under the local application data, which the next Detect reads.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using PackageInfo = WixToolset.BootstrapperApplicationApi.BootstrapperApplicationData.PackageInfo;

namespace WixToolset.BootstrapperApplicationApi
{
    public sealed class Engine : IEngine
    {
        /// <summary>HRESULT of ERROR_INSTALL_USEREXIT: the user stopped the phase.</summary>
        private const int UserExit = unchecked((int)0x80070642);

        private readonly BootstrapperApplicationData m_data;
        private readonly Dictionary<string, (string Value, bool Formatted)> m_variables = new Dictionary<string, (string, bool)>();
        private readonly Dictionary<string, PackageState> m_states = new Dictionary<string, PackageState>();
        private readonly List<(PackageInfo Package, ActionState Action)> m_plan = new List<(PackageInfo, ActionState)>();
        private readonly BlockingCollection<Action> m_queue = new BlockingCollection<Action>();
        private readonly string m_logPrefix;
        private readonly string m_registration;
        private readonly IBootstrapperCommand m_command;
        private int m_exitCode;
        private LaunchAction m_plannedAction;
        private BootstrapperApplication m_application;

        /// <summary>
        /// The command line takes -uninstall, -modify, -repair, -layout [folder], -passive and -quiet
        /// (also with '/'); other arguments are left to the application.
        /// </summary>
        public Engine(BootstrapperApplicationData data, params string[] commandLine)
        {
            m_data = data;
            m_command = new BootstrapperCommand(commandLine);
            foreach (var variable in data.Variables)
                SetVariableString(variable.Key, variable.Value, false);
            SetVariableString("WixBundleName", data.DisplayName, false);
            SetVariableString("WixBundleVersion", data.Version, false);
            SetVariableString("WixBundleOriginalSourceFolder", data.BADataFile.DirectoryName, false);
            m_logPrefix = Path.Combine(Path.GetTempPath(), string.Format(CultureInfo.InvariantCulture, "{0}_{1:yyyyMMddHHmmss}", data.DisplayName, DateTime.Now));
            SetVariableString(data.Bundle.LogVariable, m_logPrefix + ".log", false);
            m_registration = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "WixToolset.BootstrapperApplicationApi", data.DisplayName + ".txt");
            SetVariableString("WixBundleInstalled", ReadRegistration(out var version) != null && version == data.Version ? "1" : "0", false);
        }

        /// <summary>Runs the application until its Run returns and hands back the exit code it gave to Quit.</summary>
        public int Run(BootstrapperApplication application)
        {
            m_application = application;
            var worker = new Thread(() => { foreach (var step in m_queue.GetConsumingEnumerable()) step(); }) { IsBackground = true };
            worker.Start();
            var ui = new Thread(() =>
            {
                application.OnCreate(new CreateEventArgs { Engine = this, Command = m_command });
                application.Run();
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            ui.Join();
            m_queue.CompleteAdding();
            worker.Join();
            return m_exitCode;
        }

        public void Detect() => m_queue.Add(() =>
        {
            Raise(new DetectBeginEventArgs());
            var registered = ReadRegistration(out var version);
            var related = registered != null && version != m_data.Version;
            SetVariableString("WixBundleInstalled", registered != null && !related ? "1" : "0", false);
            if (related)
            {
                var older = Version.Parse(version) < Version.Parse(m_data.Version);
                Raise(new DetectRelatedBundleEventArgs { RelationType = older ? RelationType.Upgrade : RelationType.Downgrade });
                foreach (var id in registered)
                    Raise(new DetectRelatedMsiPackageEventArgs { PackageId = id });
            }
            foreach (var package in m_data.PackageOrder)
            {
                m_states[package.Id] = !related && registered != null && registered.Contains(package.Id) ? PackageState.Present : PackageState.Absent;
                Raise(new DetectPackageCompleteEventArgs { PackageId = package.Id, State = m_states[package.Id] });
            }
            Raise(new DetectCompleteEventArgs());
        });

        /// <summary>
        /// Proposes Present for an install, repair or update, Absent for an uninstall and None for a
        /// modify or layout; the application may change each proposal in PlanPackageBegin.
        /// </summary>
        public void Plan(LaunchAction action) => m_queue.Add(() =>
        {
            Raise(new PlanBeginEventArgs());
            m_plannedAction = action;
            m_plan.Clear();
            foreach (var package in m_data.PackageOrder)
            {
                var proposal = action == LaunchAction.Uninstall ? RequestState.Absent
                    : action == LaunchAction.Modify || action == LaunchAction.Layout ? RequestState.None : RequestState.Present;
                var request = Raise(new PlanPackageBeginEventArgs { PackageId = package.Id, State = proposal }).State;
                var present = m_states.TryGetValue(package.Id, out var state) && state == PackageState.Present;
                var execute = request == RequestState.Present && !present ? ActionState.Install
                    : request == RequestState.Absent && present ? ActionState.Uninstall : ActionState.None;
                m_plan.Add((package, execute));
                Raise(new PlannedPackageEventArgs { PackageId = package.Id, Execute = execute });
            }
            Raise(new PlanCompleteEventArgs());
        });

        /// <summary>
        /// This stub ignores hwndParent and always reports Restart as None. Burn uses the handle as
        /// the parent window of its installation user interface and reports a restart when a
        /// package needs one.
        /// </summary>
        public void Apply(IntPtr hwndParent) => m_queue.Add(() =>
            Raise(new ApplyCompleteEventArgs { Status = ApplyPlan(), Restart = ApplyRestart.None }));

        /// <summary>Raises Shutdown and keeps the exit code; this engine restarts no computer.</summary>
        public void Quit(int exitCode)
        {
            if (Raise(new ShutdownEventArgs()).Action == BOOTSTRAPPER_SHUTDOWN_ACTION.Restart)
                Log(LogLevel.Verbose, "The application asks for a restart.");
            m_exitCode = exitCode;
        }

        public bool EvaluateCondition(string condition) => Condition.Evaluate(condition, this);

        public void CloseSplashScreen()
        {
            // This engine shows no splash screen.
        }

        /// <summary>This engine runs no parent bundle that would take the progress.</summary>
        public int SendEmbeddedProgress(int progressPercentage, int overallPercentage) => 0;

        public void Log(LogLevel level, string message)
        {
            lock (m_queue)
                File.AppendAllText(GetVariableString(m_data.Bundle.LogVariable), string.Format(CultureInfo.InvariantCulture, "{0:s} {1}: {2}{3}", DateTime.Now, level, message, Environment.NewLine));
        }

        public bool ContainsVariable(string name)
        {
            lock (m_variables)
                return m_variables.ContainsKey(name);
        }

        /// <summary>A formatted value has each [Name] replaced by that variable's value, or by nothing.</summary>
        public string GetVariableString(string name)
        {
            (string Value, bool Formatted) variable;
            lock (m_variables)
                if (!m_variables.TryGetValue(name, out variable))
                    throw new KeyNotFoundException("The variable " + name + " is not set.");
            return variable.Formatted
                ? Regex.Replace(variable.Value, @"\[(\w+)\]", m => ContainsVariable(m.Groups[1].Value) ? GetVariableString(m.Groups[1].Value) : string.Empty)
                : variable.Value;
        }

        public long GetVariableNumeric(string name) => long.Parse(GetVariableString(name), CultureInfo.InvariantCulture);

        public string GetVariableVersion(string name) => GetVariableString(name);

        public void SetVariableString(string name, string value, bool formatted)
        {
            lock (m_variables)
                m_variables[name] = (value ?? string.Empty, formatted);
        }

        private T Raise<T>(T args) where T : EventArgs => m_application != null ? m_application.Raise(args) : args;

        /// <summary>Caches what the plan installs (a layout: every package), then executes the plan; on failure or cancel the executed packages are rolled back.</summary>
        private int ApplyPlan()
        {
            var layout = m_plannedAction == LaunchAction.Layout;
            if (Raise(new CacheBeginEventArgs()).Cancel)
                return UserExit;
            var status = 0;
            foreach (var step in m_plan.Where(s => layout || s.Action == ActionState.Install))
            {
                if ((status = CachePackage(step.Package, layout)) != 0)
                    break;
            }
            Raise(new CacheCompleteEventArgs { Status = status });
            if (status != 0)
                return status;

            if (Raise(new ExecuteBeginEventArgs()).Cancel)
                return UserExit;
            var steps = layout ? new List<(PackageInfo Package, ActionState Action)>() : m_plan.Where(s => s.Action != ActionState.None).ToList();
            var done = new List<(string Id, PackageState Previous)>();
            for (var i = 0; i < steps.Count && status == 0; i++)
                status = ExecutePackage(steps[i].Package, steps[i].Action, (i + 1) * 100 / steps.Count, done);
            if (status != 0)
            {
                foreach (var (id, previous) in Enumerable.Reverse(done))
                {
                    m_states[id] = previous;
                    SetVariableString("WixBundleRollbackLog_" + id, m_logPrefix + "_" + id + "_rollback.log", false);
                    File.AppendAllText(GetVariableString("WixBundleRollbackLog_" + id), string.Format("{0:s} Rolled back {1}{2}", DateTime.Now, id, Environment.NewLine));
                }
            }
            Raise(new ExecuteCompleteEventArgs { Status = status });
            if (status == 0 && !layout)
                WriteRegistration();
            return status;
        }

        private int CachePackage(PackageInfo package, bool layout)
        {
            if (Raise(new CachePackageBeginEventArgs { PackageId = package.Id }).Cancel
                || Raise(new CacheAcquireBeginEventArgs { PackageOrContainerId = package.Id }).Cancel)
                return UserExit;
            var status = Acquire(package, layout);
            if (status == 0 && Raise(new CacheAcquireProgressEventArgs { PackageOrContainerId = package.Id, OverallPercentage = 100 }).Cancel)
                status = UserExit;
            Raise(new CacheAcquireCompleteEventArgs { Status = status });
            if (status == 0)
            {
                if (Raise(new CacheVerifyBeginEventArgs { PackageOrContainerId = package.Id }).Cancel)
                    status = UserExit;
                Raise(new CacheVerifyCompleteEventArgs { Status = status });
            }
            Raise(new CachePackageCompleteEventArgs { Status = status });
            return status;
        }

        /// <summary>
        /// Finds the package's payload in the bundle's folder and, for a layout, copies it to the
        /// layout folder. A failure raises Error; the application's TryAgain repeats the step.
        /// </summary>
        private int Acquire(PackageInfo package, bool layout)
        {
            if (!m_data.Payloads.TryGetValue(package.Id, out var name) || string.IsNullOrEmpty(name))
                return 0;
            while (true)
            {
                try
                {
                    var source = Path.Combine(GetVariableString("WixBundleOriginalSourceFolder"), name);
                    if (!File.Exists(source))
                        throw new FileNotFoundException("The payload " + source + " of package " + package.Id + " was not found.", source);
                    if (layout)
                    {
                        var target = Path.Combine(GetVariableString("WixBundleLayoutDirectory"), name);
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        File.Copy(source, target, true);
                    }
                    return 0;
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    var error = Raise(new ErrorEventArgs { ErrorType = ErrorType.Windows, ErrorCode = ex.HResult & 0xFFFF, ErrorMessage = ex.Message, Recommendation = Result.Cancel });
                    if (error.Result != Result.TryAgain)
                        return ex.HResult;
                }
            }
        }

        private int ExecutePackage(PackageInfo package, ActionState action, int overallPercentage, List<(string Id, PackageState Previous)> done)
        {
            if (Raise(new ExecutePackageBeginEventArgs { PackageId = package.Id, ShouldExecute = true, Action = action }).Cancel)
                return UserExit;
            var text = string.Format("{0} {1}", action == ActionState.Install ? "Installing" : "Removing", package.DisplayName ?? package.Id);
            if (Raise(new ExecuteMsiMessageEventArgs { MessageType = InstallMessage.ActionStart, Data = new[] { action.ToString(), text }, Message = text }).Result == Result.Cancel)
                return UserExit;

            done.Add((package.Id, m_states[package.Id]));
            m_states[package.Id] = action == ActionState.Install ? PackageState.Present : PackageState.Absent;
            SetVariableString("WixBundleLog_" + package.Id, m_logPrefix + "_" + package.Id + ".log", false);
            File.AppendAllText(GetVariableString("WixBundleLog_" + package.Id), string.Format("{0:s} {1}{2}", DateTime.Now, text, Environment.NewLine));

            var cancel = Raise(new ExecuteProgressEventArgs { ProgressPercentage = 100 }).Cancel;
            cancel |= Raise(new ProgressEventArgs { OverallPercentage = overallPercentage }).Cancel;
            var status = cancel ? UserExit : 0;
            Raise(new ExecutePackageCompleteEventArgs { PackageId = package.Id, Status = status });
            return status;
        }

        /// <summary>The registered package ids and version, or null when the bundle is not registered.</summary>
        private List<string> ReadRegistration(out string version)
        {
            version = null;
            if (!File.Exists(m_registration))
                return null;
            var lines = File.ReadAllLines(m_registration).ToList();
            version = lines.FirstOrDefault();
            return lines.Skip(1).ToList();
        }

        private void WriteRegistration()
        {
            var present = m_states.Where(s => s.Value == PackageState.Present).Select(s => s.Key).ToList();
            SetVariableString("WixBundleInstalled", present.Count != 0 ? "1" : "0", false);
            if (present.Count == 0)
            {
                File.Delete(m_registration);
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(m_registration));
            File.WriteAllLines(m_registration, new[] { m_data.Version }.Concat(present));
        }

        private sealed class BootstrapperCommand : IBootstrapperCommand
        {
            /// <summary>
            /// This stub reads only the switches below, so -log and its file name are passed over.
            /// Burn writes its log to that file.
            /// </summary>
            public BootstrapperCommand(string[] args)
            {
                for (var i = 0; i < args.Length; i++)
                {
                    switch (args[i].TrimStart('-', '/').ToLowerInvariant())
                    {
                        case "uninstall": Action = LaunchAction.Uninstall; break;
                        case "modify": Action = LaunchAction.Modify; break;
                        case "repair": Action = LaunchAction.Repair; break;
                        case "passive": Display = Display.Passive; break;
                        case "quiet": Display = Display.Quiet; break;
                        case "layout":
                            Action = LaunchAction.Layout;
                            if (i + 1 < args.Length && !args[i + 1].StartsWith("-"))
                                LayoutDirectory = args[++i];
                            break;
                    }
                }
            }

            public LaunchAction Action { get; } = LaunchAction.Install;
            public Display Display { get; } = Display.Full;
            /// <summary>
            /// These are always None in this stub. Burn sets them when it starts a related bundle
            /// or resumes after a restart.
            /// </summary>
            public RelationType Relation => RelationType.None;
            public ResumeType Resume => ResumeType.None;
            public string LayoutDirectory { get; }
        }
    }
}
