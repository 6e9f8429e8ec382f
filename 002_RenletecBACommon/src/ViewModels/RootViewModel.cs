namespace Renletec.BA.Common.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Threading;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Interop;
    using WixToolset.BootstrapperApplicationApi;
    using RenletecBAMsiApi = Renletec.RenletecBA.Packaging.MsiApi;

    using Renletec.BA.Common.Interactivity;
    using Renletec.BA.Common.Packaging;
    using Renletec.BA.Common.Resources;
    using Renletec.Common.Params;
    using Renletec.Common.Utility;

    /// <summary>
    /// Serves as root for all view models of the package installer.
    /// </summary>
    public abstract class RootViewModel : ObservableObject
    {
        /// <summary>
        /// Enumerates all available state views of the application.
        /// </summary>
        protected enum StateView
        {
            None = 0,

            Initialization = 1,

            Installation = 2,

            Error = 3,

            Progress = 4,

            Finished = 5,

            Upgrade = 6,

            Uninstall = 7,

            Downgrade = 8,

            Layout = 9,
        }

        /// <summary>
        /// Exit code reported when the command line is not valid.
        /// </summary>
        private const int ErrorInvalidCommandLine = 1639;

        /// <summary>
        /// Exit code reported when the product is not installed.
        /// </summary>
        private const int ErrorUnknownProduct = 1605;

        /// <summary>
        /// Stores a dictionary relating package identifier to package state of detected packages.
        /// </summary>
        private readonly Dictionary<string, PackageState> m_detectedPackages = new Dictionary<string, PackageState>();

        /// <summary>
        /// Stores a dictionary relating package identifier to request state for planning managed packages.
        /// </summary>
        private readonly Dictionary<string, RequestState> m_managedPackagePlan = new Dictionary<string, RequestState>();

        /// <summary>
        /// Stores a dictionary relating package identifier to action for planned packages.
        /// </summary>
        private readonly Dictionary<string, ActionState> m_plannedPackages = new Dictionary<string, ActionState>();

        /// <summary>
        /// Stores a list of log variables for all packages.
        /// </summary>
        private readonly List<string> m_logVariables = new List<string>();

        /// <summary>
        /// Stores the installation timestamp.
        /// </summary>
        private readonly DateTime m_installTimestamp = DateTime.Now;

        /// <summary>
        /// Stores a dictionary relating state view to state view model.
        /// </summary>
        protected readonly IDictionary<StateView, StateViewModel> m_stateViewModels = new Dictionary<StateView, StateViewModel>();

        /// <summary>
        /// The installation close command.
        /// </summary>
        private readonly Prism.Commands.DelegateCommand m_cmdClose;

        /// <summary>
        /// Stores the specific installation state.
        /// </summary>
        private InstallationState m_state;

        /// <summary>
        /// Stores a copy of the parent window handle.
        /// </summary>
        private IntPtr m_hwnd = IntPtr.Zero;

        /// <summary>
        /// Stores the state before applying packages.
        /// </summary>
        private InstallationState m_preApplyState;

        /// <summary>
        /// Stores the installation language.
        /// </summary>
        private CultureInfo m_installLanguage;

        /// <summary>
        /// Stores the WiX toolset bundle configuration action.
        /// </summary>
        private LaunchAction m_plannedAction;

        /// <summary>
        /// Stores whether this application is currently canceled or not.
        /// </summary>
        private bool m_canceled;

        /// <summary>
        /// Stores whether this application is currently busy or not.
        /// </summary>
        private bool m_busy;

        /// <summary>
        /// Stores the shutdown action requested after applying.
        /// </summary>
        private BOOTSTRAPPER_SHUTDOWN_ACTION m_applyResult;

        /// <summary>
        /// Gets or sets the relation type of the currently detected bundle.
        /// </summary>
        private RelationType m_detectedBundleRelation;

        /// <summary>
        /// Stores a lazy reference to the state view model.
        /// </summary>
        private Lazy<StateViewModel> m_stateViewModelFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="RootViewModel"/> class.
        /// </summary>
        /// <param name="baRoot">The engine of this application.</param>
        protected RootViewModel(BAApplication baRoot)
        {
            // The lazy factory is created before anything else so that StateViewModel can be read
            // as soon as a property change is raised; it resolves the page from State only on
            // first access.
            this.m_stateViewModelFactory = new Lazy<StateViewModel>(this.GetCurrentStateViewModel);
            this.Application = baRoot;

            // Attach every event managed by this application model.
            this.Application.DetectBegin += this.OnDetectBegin;
            this.Application.DetectComplete += this.OnDetectComplete;
            this.Application.DetectPackageComplete += this.OnDetectPackageComplete;
            this.Application.DetectRelatedBundle += this.OnDetectRelatedBundle;
            this.Application.DetectRelatedMsiPackage += this.OnDetectedMsiPackage;
            this.Application.PlanBegin += this.OnPlanBegin;
            this.Application.PlanComplete += this.OnPlanComplete;
            this.Application.PlanPackageBegin += this.OnPlanPackageBegin;
            this.Application.PlannedPackage += this.OnPlannedPackage;
            this.Application.ApplyComplete += this.OnApplyComplete;
            this.Application.Error += this.OnError;
            this.Application.Shutdown += this.OnShutdown;

            // Create a default close command.
            this.m_cmdClose = new Prism.Commands.DelegateCommand(this.OnCloseExecute, this.OnCloseCanExecute);

            // Select language.
            this.m_installLanguage = SelectLanguageFromConfig();
            // ChangeLanguage runs here so the UI culture and the InstallLanguage engine variable
            // match the selected language before the first page is built.
            ChangeLanguage();
        }

        /// <summary>
        /// Gets the synchronization object of this view model.
        /// </summary>
        protected object SyncRoot { get; } = new object();

        /// <summary>
        /// Gets the root of this <see cref="RootViewModel"/>.
        /// </summary>
        public BAApplication Application
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets whether the bundle is installed or not.
        /// </summary>
        public bool IsBundleInstalled
        {
            // WixBundleInstalled is non-zero only when this same bundle is already registered;
            // related older or newer bundles do not set it.
            get { return this.Application.Engine.GetVariableNumeric("WixBundleInstalled") != 0; }
        }

        /// <summary>
        /// Gets or sets the installation state.
        /// </summary>
        public InstallationState State
        {
            get { return m_state; }
            set
            {
                if (m_state != value)
                {
                    m_state = value;

                    // I fone otherview has been loaded before for this value, we have to reset it throuh factory.
                    if (this.m_stateViewModelFactory.IsValueCreated)
                    {
                        // The page is resolved lazily, so once a value has been read the factory
                        // must be replaced; otherwise StateViewModel would keep returning the page
                        // for the previous state.
                        this.m_stateViewModelFactory = new Lazy<StateViewModel>(this.GetCurrentStateViewModel);
                    }

                    this.NotifyPropertyChanged("State");
                    // StateViewModel is raised together with State because the bound page depends
                    // on it.
                    this.NotifyPropertyChanged("StateViewModel");
                }
            }
        }

        /// <summary>
        /// Gets the state view model being displayed.
        /// </summary>
        public StateViewModel StateViewModel
        {
            get { return m_stateViewModelFactory.Value; }
        }


        /// <summary>
        /// Gets or sets the language to install.
        /// </summary>
        public CultureInfo InstallLanguage
        {
            get
            {
                return m_installLanguage;
            }

            set
            {
                if (m_installLanguage != value)
                {
                    m_installLanguage = value;
                    ChangeLanguage();
                }
            }
        }

        /// <summary>
        /// Gets whether the installation has been canceled or not.
        /// </summary>
        public bool IsCanceled
        {
            get
            {
                return m_canceled;
            }

            private set
            {
                if (m_canceled != value)
                {
                    m_canceled = value;
                    NotifyPropertyChanged("IsCanceled");
                }
            }
        }

        /// <summary>
        /// Gets whether this application is in working or not.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return m_busy;
            }

            set
            {
                // The lock orders concurrent writes from engine and UI threads, while the cursor
                // and command updates are queued to the dispatcher so they run on the UI thread.
                lock (SyncRoot)
                {
                    m_busy = value;
                    this.Application.Dispatcher.BeginInvoke(
                        (Action<bool>)(state =>
                        {
                            if (state) this.BeginWaitingCursor();
                            else this.EndWaitingCursor();
                            // The close command's availability depends on IsBusy, so it is
                            // re-queried each time the flag changes.
                            this.m_cmdClose.RaiseCanExecuteChanged();
                            this.NotifyPropertyChanged("IsBusy");
                        }),
                        m_busy);
                }
            }
        }

        /// <summary>
        /// Gets a collection of relating package identifier to state for detected packages.
        /// </summary>
        public IReadOnlyDictionary<string, PackageState> DetectedPackages
        {
            get { return m_detectedPackages; }
        }

        /// <summary>
        /// Gets a collection of relating package identifier to state for planned packages.
        /// </summary>
        public IReadOnlyDictionary<string, ActionState> PlannedPackages
        {
            get { return m_plannedPackages; }
        }

        /// <summary>
        /// Gets the action of this application.
        /// </summary>
        public LaunchAction PlannedAction
        {
            get { return this.m_plannedAction; }
        }

        /// <summary>
        /// Gets or sets the package currently being executed.
        /// </summary>
        public string CurrentExecutingPackage
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the installation <see cref="ICommand"/> used by this application.
        /// </summary>
        public ICommand CloseCommand
        {
            get { return this.m_cmdClose; }
        }

        /// <summary>
        /// Refreshes the installation.
        /// </summary>
        public void Refresh()
        {
            this.IsCanceled = false;
            this.IsBusy = false;
            this.CreateStateViewModels();
            this.Application.Engine.Detect();
        }

        /// <summary>
        /// Plans the install or upgrade of a collection of packages.
        /// </summary>
        /// <param name="planedPackages">Packages to plan for installation.</param>
        public void PlanPackageInstallOrUpgrade(IEnumerable<ManagedPackagePlan> planedPackages,
            bool planForInstall)
        {
            var features = new HashSet<string>();
            // Localization variables are only added for non-primary cultures; the primary culture
            // installs with the package defaults.
            var primaryCulture = SupportedCultures.IsPrimaryCulture(m_installLanguage);

            m_managedPackagePlan.Clear();
            foreach (var plan in planedPackages)
            {
                // Only packages with a request state other than None add their feature, and each
                // feature is listed once because the set removes duplicates.
                if (plan.RequestState != RequestState.None && !string.IsNullOrEmpty(plan.Package.FeatureId))
                {
                    features.Add(plan.Package.FeatureId);
                }

                // Propagate variables to engine.
                foreach (var variable in plan.Variables)
                {
                    // Values are passed as formatted strings, so the engine expands variable
                    // references in them.
                    this.Application.Engine.SetVariableString(variable.Key, variable.Value, true);
                }

                if (!primaryCulture)
                {
                    // Setup additional variables needed to install. 
                    AddLocalizationVariables(plan);
                }

                // Add throws if the same package identifier appears twice in one call.
                m_managedPackagePlan.Add(plan.Package.PackageId, plan.RequestState);
            }

            // System set features.
            this.Application.Engine.SetVariableString("Features", string.Join(";", features), true);

            // Run execution plan.
            if (planForInstall)
            {
                this.Plan(LaunchAction.Install);
            }
            else
            {
                this.Plan(LaunchAction.Modify);
            }
        }

        /// <summary>
        /// Prepares the needed variables in engine to install the resources of the specified plan.
        /// </summary>
        /// <param name="plan">Package plan.</param>
        private void AddLocalizationVariables(ManagedPackagePlan plan)
        {
            // Populate transforms.
            foreach (var transform in plan.LocalizationTransforms)
            {
                // A pattern such as "Product.{0}.mst" turns into "Product.de-DE.mst" for German;
                // the transform is only set when that file is a payload of the bundle.
                var file = string.Format(transform.Value, this.m_installLanguage?.Name);
                if (this.Application.HasPayload(file))
                {
                    this.Application.Engine.SetVariableString(transform.Key, file, true);
                }
            }

            // Populate localization variables.
            foreach (var variable in plan.LocalizationVariables)
            {
                var value = string.Format(variable.Value, this.m_installLanguage?.Name);
                this.Application.Engine.SetVariableString(variable.Key, value, true);
            }
        }

        /// <summary>
        /// Plans the install as layout.
        /// </summary>
        public void PlanLayoutAction(string layoutDirectory)
        {
            // Ensure layout directory.
            this.Application.Engine.SetVariableString("WixBundleLayoutDirectory", layoutDirectory, true);

            // Run execution plan.
            this.Plan(LaunchAction.Layout);
        }

        /// <summary>
        /// Plans the specified action.
        /// </summary>
        /// <param name="action">Required action.</param>
        public void Plan(LaunchAction action)
        {
            this.m_plannedAction = action;
            // The handle is captured at plan time because Apply passes it to the engine later,
            // possibly from an engine callback thread.
            this.m_hwnd = this.Application.Window == null
                ? IntPtr.Zero
                : new WindowInteropHelper(this.Application.Window).Handle;

            // Busy stays set until OnPlanComplete clears it.
            this.IsBusy = true;
            var pline1 = string.Format("FIFBA: Plan begin. Action {0}", action);
            this.Application.Engine.Log(LogLevel.Verbose, pline1);

            this.Application.Engine.Plan(this.m_plannedAction);
        }

        /// <summary>
        /// Schedules a reboot.
        /// </summary>
        public void ScheduleReboot()
        {
            // The value is handed to the engine in OnShutdown; an apply that needs a restart sets
            // the same flag.
            this.m_applyResult = BOOTSTRAPPER_SHUTDOWN_ACTION.Restart;
        }

        /// <summary>
        /// Applies the current plan.
        /// </summary>
        public void Apply()
        {
            this.CurrentExecutingPackage = string.Empty;
            // Applying switches the page to progress and lets the close command request
            // cancellation instead of closing.
            this.State = InstallationState.Applying;
            this.Application.Engine.Apply(this.m_hwnd);
        }

        /// <summary>
        /// Ensures UI display language.
        /// </summary>
        public void EnsureUILanguage()
        {
            // Invoke blocks until the culture is set on the UI thread, so the localization
            // dictionary and the current UI culture stay in sync there.
            this.Application.Dispatcher.Invoke(() =>
            {
                WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture = m_installLanguage;
                Thread.CurrentThread.CurrentUICulture = m_installLanguage;
            });
        }

        /// <summary>
        /// Retrieves the most adequated resource file for the required format URI and installation language.
        /// </summary>
        /// <param name="urlPattern">URI pattern that match the required resource.</param>
        /// <returns>Path of the resource file.</returns>
        public string GetLocalizedResourceUri(string urlPattern)
        {
            // Get the resource for the installation language
            var language = string.Format(urlPattern, m_installLanguage.Name);
            // The pattern takes the culture name, so "eula.{0}.rtf" looks first for
            // "eula.de-DE.rtf" under the resources folder.
            var file = PathExtensions.Combine(Application.BalFolder, new[] { "resources", language });
            if (!File.Exists(file))
            {
                // Load the default resource
                var defaultLanguage = string.Format(urlPattern, "en");
                // The English file is returned without checking that it exists.
                file = PathExtensions.Combine(Application.BalFolder, new[] { "resources", defaultLanguage });
            }

            // Return file path
            return file;
        }

        /// <summary>
        /// Invoked when the detection phase starts.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event arguments.</param>
        protected virtual void OnDetectBegin(object sender, DetectBeginEventArgs e)
        {
            // Detection set default state to initializing.
            this.State = InstallationState.Initializing;
            // Detected packages are cleared at the start of each detection, so a Refresh does not
            // keep results from an earlier run.
            this.IsBusy = true;
            this.m_detectedPackages.Clear();
        }

        /// <summary>
        /// Invoked once the detection phase is complete.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event arguments.</param>
        protected virtual void OnDetectComplete(object sender, DetectCompleteEventArgs e)
        {
            var line = string.Format("FIFBA: Detection complete. Status {0}", e.Status);
            this.Application.Engine.Log(LogLevel.Verbose, line);
            this.IsBusy = false;

            if (!Hresult.Succeeded(e.Status))
            {
                this.OnError(e.Status);
                // Without the full UI there is nobody to show an error page to, so the installer
                // exits with the failure status.
                if (this.Application.Command.Display != Display.Full)
                {
                    this.Application.Status = e.Status;
                    this.CloseInstaller();
                }
                else
                {
                    this.State = InstallationState.Failed;
                }
            }
            else if (LaunchAction.Install == this.Application.Command.Action)
            {
                this.Application.Engine.Log(LogLevel.Verbose, "FIFBA: Executing install action");

                // If we are being launched as a result of a reboot, then continue install.
                if (this.Application.Command.Resume == ResumeType.RebootPending)
                {
                    this.Application.Engine.Log(LogLevel.Verbose, "FIFBA: Continuing installation after reboot");
                    // After a reboot the install is planned at once, with no user interaction;
                    // OnPlanComplete then applies it automatically.
                    this.Application.Dispatcher.Invoke(() => this.Plan(LaunchAction.Install));
                }
                else if (this.IsBundleInstalled)
                {
                    this.Application.Engine.Log(LogLevel.Verbose, "FIFBA: Bundle present");
                    this.State = InstallationState.DetectedPresent;
                }
                else
                {
                    this.Application.Engine.Log(LogLevel.Verbose, "FIFBA: Bundle not present.");
                    var relType = this.m_detectedBundleRelation;
                    // The relation is taken from the last related bundle reported during
                    // detection; any relation other than none or upgrade is treated as a
                    // downgrade.
                    if (relType == RelationType.None) // New installation
                    {
                        this.Application.Engine.Log(LogLevel.Verbose, "FIFBA: Starting new installation.");
                        this.State = InstallationState.DetectedAbsent;
                    }
                    else if (relType == RelationType.Upgrade)
                    {
                        this.Application.Engine.Log(LogLevel.Verbose, "FIFBA: Starting upgrade installation.");
                        this.State = InstallationState.DetectedPresent;
                    }
                    else
                    {
                        this.Application.Engine.Log(LogLevel.Verbose, "FIFBA: Downgrade detected.");
                        this.State = InstallationState.DetectedNewer;
                    }
                }
            }
            else if (LaunchAction.Uninstall == this.Application.Command.Action)
            {
                this.Application.Engine.Log(LogLevel.Verbose, "FIFBA: Executing uninstall action");

                // If we are being launched as a result of a reboot, then continue uninstall.
                if (this.Application.Command.Resume == ResumeType.RebootPending)
                {
                    this.Application.Engine.Log(LogLevel.Verbose, "FIFBA: Continuing uninstallation after reboot");
                    this.Application.Dispatcher.Invoke(() => this.Plan(LaunchAction.Uninstall));
                }
                else if ((this.Application.Command.Resume == ResumeType.None
                    || this.Application.Command.Resume == ResumeType.Suspend)
                    && !this.IsBundleInstalled)
                {
                    this.ProductNotInstalled();
                }
                else if (this.Application.Command.Display != Display.Full)
                {
                    this.Application.Engine.Log(LogLevel.Verbose, "FIFBA: Invoking automatic plan for uninstall.");
                    this.Application.Dispatcher.Invoke(() => this.Plan(LaunchAction.Uninstall));
                }
                else
                {
                    this.Application.Engine.Log(LogLevel.Verbose, "FIFBA: Starting uninstallation.");
                    this.State = InstallationState.DetectedPresent;
                }
            }
            else if (LaunchAction.Modify == this.Application.Command.Action)
            {
                this.Application.Engine.Log(LogLevel.Verbose, "FIFBA: Executing modify action");

                if (!this.IsBundleInstalled)
                {
                    this.ProductNotInstalled();
                }
                else if (this.Application.Command.Display != Display.Full)
                {
                    // Modification requires the full user interface.
                    this.Application.Engine.Log(LogLevel.Error, "FIFBA: Unattended modification not supported.");
                    // 1639 marks an invalid command line; a modification can only be made in the
                    // full UI.
                    this.Application.Status = ErrorInvalidCommandLine;
                    this.CloseInstaller();
                }
                else
                {
                    this.Application.Engine.Log(LogLevel.Verbose, "FIFBA: Starting modification.");
                    this.State = InstallationState.DetectedPresent;
                }
            }
            else if (LaunchAction.Layout == this.Application.Command.Action)
            {
                // This message is logged at error level although it only reports the start of a
                // layout.
                this.Application.Engine.Log(LogLevel.Error, "FIFBA: Executing layout.");

                if (string.IsNullOrEmpty(this.Application.Command.LayoutDirectory))
                {
                    if (this.Application.Command.Display != Display.Full)
                    {
                        this.Application.Engine.Log(LogLevel.Error, "FIFBA: Layout directory not specified.");
                        this.Application.Status = ErrorInvalidCommandLine;
                        this.CloseInstaller();
                    }
                    else
                    {
                        // Without a directory the full UI shows the layout page so the user can
                        // choose one.
                        this.State = InstallationState.Layout;
                    }
                }
                else
                {
                    // The layout is planned from the dispatcher queue, after this detection
                    // callback has returned, and applied once planning completes.
                    this.Application.Dispatcher.BeginInvoke(
                        (Action)(() =>
                        {
                            this.PlanLayoutAction(Application.Command.LayoutDirectory);
                        }));
                }
            }
            else
            {
                this.Application.Engine.Log(LogLevel.Error, "FIFBA: Action not supported.");
                this.Application.Status = ErrorInvalidCommandLine;

                if (this.Application.Command.Display != Display.Full)
                {
                    this.CloseInstaller();
                }
                else
                {
                    // Invoke on root application.
                    this.OnError(this.Application.Status);
                    this.State = InstallationState.Failed;
                }
            }
        }

        /// <summary>
        /// Invoked upon the completion of the detection of an individual package.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event arguments.</param>
        protected virtual void OnDetectPackageComplete(object sender, DetectPackageCompleteEventArgs e)
        {
            // Store detected packages.
            if (!m_detectedPackages.ContainsKey(e.PackageId))
            {
                // Only the first report for a package is kept; later duplicates are ignored.
                m_detectedPackages.Add(e.PackageId, e.State);
            }
        }

        /// <summary>
        /// Invoked upon the completion of the detection of a MSI package.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event arguments.</param>
        private void OnDetectedMsiPackage(object sender, DetectRelatedMsiPackageEventArgs e)
        {
            // Store detected packages.
            if (!m_detectedPackages.ContainsKey(e.PackageId))
            {
                // A related MSI found on the machine is recorded as present unless package
                // detection already reported a state.
                m_detectedPackages.Add(e.PackageId, PackageState.Present);
            }
        }

        /// <summary>
        /// Invoked when a related bundle is detected for forward compatibility.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event arguments.</param>
        protected virtual void OnDetectRelatedBundle(object sender, DetectRelatedBundleEventArgs e)
        {
            // Only the last reported relation is kept when several related bundles are found.
            this.m_detectedBundleRelation = e.RelationType;
        }

        /// <summary>
        /// Invoked when the plan process is begining for a specific package.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event arguments.</param>
        protected virtual void OnPlanPackageBegin(object sender, PlanPackageBeginEventArgs e)
        {
            IPackageInfo package;
            if (this.Application.Bundle.Packages.TryGetValue(e.PackageId, out package)
                && package.PrereqPackage)
            {
                // Prerequisite packages are never requested by this application, whatever the
                // managed plan says.
                e.State = RequestState.None;
            }
            else
            {
                RequestState policy;
                if (m_managedPackagePlan.TryGetValue(e.PackageId, out policy))
                {
                    // Packages absent from the managed plan keep the state proposed by the engine.
                    e.State = policy;
                }
            }
        }

        /// <summary>
        /// Invoked when a package is planned.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event arguments.</param>
        protected virtual void OnPlannedPackage(object sender, PlannedPackageEventArgs e)
        {
            if (m_plannedPackages.ContainsKey(e.PackageId))
            {
                m_plannedPackages[e.PackageId] = e.Execute;
            }
            else
            {
                m_plannedPackages.Add(e.PackageId, e.Execute);
            }

            // The log variables of each planned package are collected so their logs can be copied
            // after apply or on error.
            LogManager.AddWixLogVariables(m_logVariables, e.PackageId);
        }

        /// <summary>
        /// Invoked when the plan process is begining.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event arguments.</param>
        protected virtual void OnPlanBegin(object sender, PlanBeginEventArgs e)
        {
            m_plannedPackages.Clear();
            m_logVariables.Clear();
            // The bundle's own log always comes first, and the list is rebuilt on every plan.
            m_logVariables.Add(this.Application.Bundle.LogVariable);
        }

        /// <summary>
        /// Invoked when the plan process is triggered.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event arguments.</param>
        protected virtual void OnPlanComplete(object sender, PlanCompleteEventArgs e)
        {
            this.IsBusy = false;

            if (Hresult.Succeeded(e.Status))
            {
                // The state before apply is kept so that a rollback caused by the user can return
                // to the page the user came from.
                this.m_preApplyState = this.State;

                // Silent, passive, reboot-resumed and command-line layout runs apply immediately,
                // while the full UI otherwise waits for the user to start Apply.
                if (this.Application.Command.Display != Display.Full
                    || this.Application.Command.Resume == ResumeType.RebootPending
                    || (this.m_plannedAction == LaunchAction.Layout
                        && !string.IsNullOrEmpty(this.Application.Command.LayoutDirectory)))
                {
                    this.Apply();
                }
            }
            else
            {
                this.OnError(e.Status);
                if (this.Application.Command.Display != Display.Full)
                {
                    this.Application.Status = e.Status;
                    this.CloseInstaller();
                }
                else
                {
                    this.State = InstallationState.Failed;
                }
            }
        }

        /// <summary>
        /// Invoked once the package installation process has been complete.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event arguments.</param>
        protected virtual void OnApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            this.Application.Status = e.Status;
            // Logs are copied before the result is handled, including when the run was canceled.
            LogManager.CopyLogFiles(m_logVariables, Application.Engine, m_installTimestamp,
                Application.BundleName);

            if (m_canceled)
            {
                // If the execution was canceled, just close the window to exit. Not even going to parse
                // the results at that point.
                this.CloseInstaller();
            }
            else
            {
                // Any restart request from the engine, required or only suggested, becomes a
                // restart at shutdown.
                if (e.Restart != ApplyRestart.None)
                {
                    this.m_applyResult = BOOTSTRAPPER_SHUTDOWN_ACTION.Restart;
                }

                if (this.Application.Command.Display != Display.Full)
                {
                    this.CloseInstaller();
                }
                else
                {
                    if (Hresult.Succeeded(e.Status))
                    {
                        this.OnInstallationFinished(this.m_plannedAction, e.Restart);
                        this.State = InstallationState.Applied;
                    }
                    else
                    {
                        this.OnError(e.Status);
                        this.State = InstallationState.Failed;
                    }
                }
            }
        }

        /// <summary>
        /// Invoked when error is occured.
        /// </summary>
        /// <param name="errorCode">Code of error happened.</param>
        protected virtual void OnError(int errorCode)
        {
        }

        /// <summary>
        /// Invoked when an error is occured.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event arguments.</param>
        protected virtual void OnError(object sender, WixToolset.BootstrapperApplicationApi.ErrorEventArgs e)
        {
            lock (SyncRoot)
            {
                this.IsBusy = false;

                if (IsCanceled)
                {
                    // The installation was canceled, so cancel the failing operation too.
                    e.Result = Result.Cancel;
                    return;
                }

                LogManager.CopyLogFiles(m_logVariables, Application.Engine, m_installTimestamp,
                    Application.BundleName);

                // If we're applying, which means we're executing, this indicates an ERROR_INSTALL_USEREXIT
                // which means rollback is done. 
                if (InstallationState.Applying == State && 1223 == e.ErrorCode)
                {
                    State = m_preApplyState;
                    return;
                }

                // Display relevant information and react according to user response.
                if (Display.Full == this.Application.Command.Display)
                {
                    var msgbox = MessageBoxButton.OK;
                    // For proxy or server authentication failures no dialog is shown; the engine
                    // is told to retry.
                    if (e.ErrorType == ErrorType.HttpServerAuth || e.ErrorType == ErrorType.HttpProxyAuth)
                    {
                        // Authentication errors are simply tried again.
                        e.Result = Result.TryAgain;
                    }
                    else
                    {
                        // Show the error message with the buttons suggested by the engine.
                        msgbox = RenletecBAMsiApi.UIHintToMessageBoxButton(e.UIHint);
                        MessageBoxResult result = MessageBoxResult.None;
                        // The dialog must be shown on the UI thread, and this engine thread waits
                        // for the user's answer.
                        this.Application.Dispatcher.Invoke(
                            () => result = this.ShowMessageBox(
                                e.ErrorMessage,
                                msgbox,
                                MessageBoxImage.Error));
                        switch (result)
                        {
                            case MessageBoxResult.None:
                                e.Result = Result.None;
                                break;
                            case MessageBoxResult.OK:
                                e.Result = Result.Ok;
                                break;
                            case MessageBoxResult.Cancel:
                                e.Result = Result.Cancel;
                                break;
                            case MessageBoxResult.Yes:
                                e.Result = Result.Yes;
                                break;
                            case MessageBoxResult.No:
                                e.Result = Result.No;
                                break;
                            default:
                                // Buttons without a matching result fall back to the engine's
                                // recommendation.
                                e.Result = e.Recommendation;
                                break;
                        }
                    }
                }
                else
                {
                    // Without the full UI the engine's recommendation is always used.
                    e.Result = e.Recommendation;
                }
            }
        }

        /// <summary>
        /// Invoked when the bootstraper application is ready to quit.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event arguments.</param>
        protected virtual void OnShutdown(object sender, ShutdownEventArgs e)
        {
            Application.Engine.Log(LogLevel.Verbose, "FIFBA shutdown");
            // This is the restart decision taken during apply or by ScheduleReboot; it defaults to
            // no action.
            e.Action = m_applyResult;
        }

        /// <summary>
        /// Whether can execute close command or not.
        /// </summary>
        /// <returns>True if can execute; otherwise, <see langword="false"/>.</returns>
        protected virtual bool OnCloseCanExecute()
        {
            var stateViewModel = this.StateViewModel;
            // A page that supplies its own close command decides this; the root rule applies only
            // when there is no page or the page reuses this command.
            if (stateViewModel != null
                && !object.ReferenceEquals(m_cmdClose, stateViewModel.CloseCommand))
            {
                return stateViewModel.CloseCommand.CanExecute(null);
            }
            else
            {
                return !this.IsCanceled && !this.IsBusy;
            }
        }

        /// <summary>
        /// Executes close command.
        /// </summary>
        protected virtual void OnCloseExecute()
        {
            var stateViewModel = this.StateViewModel;
            if (stateViewModel != null
                && !object.ReferenceEquals(m_cmdClose, stateViewModel.CloseCommand))
            {
                stateViewModel.CloseCommand.Execute(null);
            }
            else
            {
                // Before the run has finished the user must confirm, and No is the default button.
                if (State != InstallationState.Applied)
                {
                    var result = this.ShowMessageBox(Messages.ID_MSG_CONFIRM_CANCEL, MessageBoxButton.YesNo,
                        MessageBoxImage.Question,
                        MessageBoxResult.No);
                    if (result == MessageBoxResult.No) return;
                }
                if (this.State == InstallationState.Applying)
                {
                    // During apply the window stays open; the flag makes the next engine error
                    // return Cancel and closes the installer once apply completes.
                    this.IsCanceled = true;
                }
                else if (this.Application.Window != null)
                {
                    this.Application.Window.Close();
                }
            }
        }

        private void ChangeLanguage()
        {
            this.EnsureUILanguage();
            this.Application.Window?.InvalidateVisual();
            // The chosen language is also stored in the engine so later runs and packages get the
            // same value.
            this.Application.Engine.SetVariableString("InstallLanguage", m_installLanguage.Name, true);
        }

        private void ProductNotInstalled()
        {
            var name = this.Application.Engine.GetVariableString("WixBundleName");
            var version = this.Application.Engine.GetVariableVersion("WixBundleVersion");

            var pline = string.Format("{0} v{1} required for this operation.", name, version);
            this.Application.Engine.Log(LogLevel.Error, pline);

            // 1605 is the exit code for a product that is not installed.
            this.Application.Status = ErrorUnknownProduct;
            this.CloseInstaller();
        }

        /// <summary>
        /// Close this application.
        /// </summary>
        private void CloseInstaller()
        {
            // A passive run closes its visible window from the UI thread, while other modes shut
            // the dispatcher down directly.
            if (Display.Passive == this.Application.Command.Display)
            {
                this.Application.Engine.Log(LogLevel.Verbose,
                    "FIFBA: Automatically closing the window for non-interactive install");

                // The window has already been created, must close it from the UI thread.
                this.Application.Dispatcher.BeginInvoke(
                    (Action)(() =>
                    {
                        if (this.Application.Window != null)
                        {
                            this.Application.Window.Close();
                        }
                    }));
            }
            else
            {
                this.Application.Dispatcher.InvokeShutdown();
            }
        }

        private CultureInfo SelectLanguageFromConfig()
        {
            CultureInfo lang = null;

            // Try with to load language from engine
            if (Application.Engine.ContainsVariable("InstallLanguage"))
            {
                var ietflang = Application.Engine.GetVariableString("InstallLanguage");
                if (!string.IsNullOrEmpty(ietflang))
                {
                    // A stored value is matched to the nearest supported culture; an invalid tag
                    // makes the CultureInfo constructor throw.
                    lang = SupportedCultures.SelectNearestCulture(new CultureInfo(ietflang));
                }
            }

            // If no language, try user language
            if (lang == null)
            {
                lang = SupportedCultures.SelectNearestCulture(Thread.CurrentThread.CurrentUICulture);
            }

            // If no user language, select english
            if (lang == null)
            {
                // English is the last fallback, so the result is never null.
                lang = new CultureInfo("en");
            }

            return lang;
        }

        private StateViewModel GetCurrentStateViewModel()
        {
            var stateView = StateView.None;
            switch (State)
            {
                case InstallationState.Initializing:
                    stateView = StateView.Initialization;
                    break;

                case InstallationState.DetectedAbsent:
                    stateView = StateView.Installation;
                    break;

                case InstallationState.DetectedPresent:
                    // The same detected state maps to different pages depending on the
                    // command-line action; any other action leaves None.
                    if (this.Application.Command.Action == LaunchAction.Install)
                    {
                        if (this.IsBundleInstalled)
                        {
                            stateView = StateView.Upgrade;
                        }
                        else
                        {
                            stateView = StateView.Installation;
                        }
                    }
                    else if (this.Application.Command.Action == LaunchAction.Modify)
                    {
                        stateView = StateView.Upgrade;
                    }
                    else if (this.Application.Command.Action == LaunchAction.Uninstall)
                    {
                        stateView = StateView.Uninstall;
                    }
                    break;

                case InstallationState.Failed:
                    stateView = StateView.Error;
                    break;

                case InstallationState.Applying:
                    stateView = StateView.Progress;
                    break;

                case InstallationState.Applied:
                    stateView = StateView.Finished;
                    break;

                case InstallationState.DetectedNewer:
                    stateView = StateView.Downgrade;
                    break;

                case InstallationState.Layout:
                    stateView = StateView.Layout;
                    break;
            }

            if (!m_stateViewModels.TryGetValue(stateView, out var stateViewModel))
            {
                // States without a registered page, including None, give a null view model, and
                // callers must check for it.
                return null;
            }

            // Each time a page is resolved it is refreshed, so it shows current data.
            stateViewModel.Refresh();
            return stateViewModel;
        }

        /// <summary>
        /// Creates all state view models needed by this installer.
        /// </summary>
        protected abstract void CreateStateViewModels();

        /// <summary>
        /// Invoked once the installation has been finished.
        /// </summary>
        /// <param name="plannedAction">The installation action.</param>
        /// <param name="restart">Restart actions</param>
        protected virtual void OnInstallationFinished(LaunchAction plannedAction, ApplyRestart restart)
        {
        }
    }
}
