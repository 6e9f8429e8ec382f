/*
 * Drives a report preview dialog. It offers report definitions from a library browser, keeping
 * only those whose language fits the UI culture and whose report type does not go deeper than the
 * chosen data source allows. It loads the selected definition and its subreports into the attached
 * viewer's local report on a worker thread, fills a typed data set at client, order or production
 * level, and posts the outcome back through the synchronization context captured at construction.
 * Zoom, paging, print, export and mail commands are registered by name in one command manager, and
 * viewer events ask for their can-execute state to be refreshed. The viewer, busy flag and
 * disposed flag share one lock; a second lock runs loads one after another, and a context
 * reference lets only the newest load reach the viewer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Renletec.Common.Params;
using Renletec.Common.Prism.Commands;
using Renletec.Common.Prism.Interactivity;
using Renletec.Common.Prism.Services;
using Renletec.Common.Resources;
using Renletec.Common.Utility;
using Renletec.Common.Utility.Mapi;
using Renletec.DAL;
using Renletec.DAL.Models;
using Renletec.DAL.Services;
using Renletec.Infrastructure;
using Renletec.Infrastructure.Converters;
using Renletec.Infrastructure.Extensions;
using Renletec.Module.Print.DataSources;
using Renletec.Module.Print.Resources;
using Renletec.Module.Print.Services;
using Renletec.Module.Print.Utility;
using Renletec.Services;
using Microsoft.Reporting.WinForms;
using Prism.Commands;
using Rig.Interop.Core.Resources;
using Rig.Interop.Resources;

namespace Renletec.Module.Print.ViewModels
{
    /// <summary>
    /// Dispose sets the disposed flag and detaches the viewer under the lock. A load that finishes
    /// after that then disposes its data set instead of refreshing a viewer that is gone.
    /// </summary>
    internal sealed class PrintViewModel : DialogViewModel, IDisposable
    {
        #region ReportContext

        /// <summary>
        /// Pairs a library report resource with the LocalReport it is loaded into. Each
        /// UpdateReport call creates a new instance, and that instance's reference identity is what
        /// marks a load as the current one.
        /// </summary>
        private sealed class ReportContext
        {
            public ReportContext(ReportResource resource, LocalReport report)
            {
                Resource = resource;
                Report = report;
            }

            public ReportResource Resource { get; private set; }

            public LocalReport Report { get; private set; }
        }

        #endregion ReportContext

        #region ReportProcessingResult

        /// <summary>
        /// Carries a worker load's outcome to the UI thread. It holds a filled data set, an error,
        /// or neither, and the constructors never set both. It holds neither when no data set was
        /// built, for example when FillDataSet matched none of its report types.
        /// </summary>
        private sealed class ReportProcessingResult
        {
            public ReportProcessingResult()
            {
                Data = null;
                Error = null;
            }

            public ReportProcessingResult(DataSet data)
            {
                Data = data;
                Error = null;
            }

            public ReportProcessingResult(Exception error)
            {
                Data = null;
                Error = error;
            }

            public DataSet Data { get; private set; }

            public Exception Error { get; private set; }

            public bool IsError
            {
                get { return Error != null; }
            }
        }

        #endregion ReportProcessingResult

        #region Constants

        /// <summary>
        /// Zoom steps walked by ZoomIn and ZoomOut through m_idxZoom. Index 3 is 100 percent, which
        /// is also the step used when leaving full-page or page-width mode.
        /// </summary>
        private static readonly int[] kZoomFactors = new[] { 25, 50, 75, 100, 150, 200, 300, 500 };

        /// <summary>
        /// Save-dialog filters given as display name and extension. OnExportExecute maps each
        /// entry's position to a render format, so reordering this array means changing that switch
        /// as well.
        /// </summary>
        private static readonly Tuple<string, string>[] kExportFilters = new[] {
                new Tuple<string, string>("Adobe PDF", ".pdf"),
                new Tuple<string, string>("Microsoft Excel", ".xlsx"),
                new Tuple<string, string>("Microsoft Word", ".docx")
            };

        /// <summary>
        /// Prefix shared by the commands that depend on the viewer. The viewer event handlers pass
        /// this prefix to RaiseCanExecuteChanged. Cancel and the two selection commands do not
        /// carry it.
        /// </summary>
        private const string kCmdGroupReportViewer = "ReportViewer.";

        private const string kCmdNameCancel = "Cancel";
        private const string kCmdNameSelectReport = "SelectReport";
        private const string kCmdNameSelectReportSource = "SelectReportSource";
        private const string kCmdNameZoom = kCmdGroupReportViewer + "Zoom";
        private const string kCmdNameNavigate = kCmdGroupReportViewer + "Navigate";
        private const string kCmdNamePrint = kCmdGroupReportViewer + "Print";
        private const string kCmdNameExport = kCmdGroupReportViewer + "Export";
        private const string kCmdNameMail = kCmdGroupReportViewer + "Mail";

        #endregion Constants

        #region Fields

        /// <summary>
        /// Captured when the view model is built, so the constructor must run on a thread with a
        /// synchronization context, normally the UI thread. Worker loads post their results back
        /// through it.
        /// </summary>
        private readonly SynchronizationContext m_syncCtx = SynchronizationContext.Current;
        /// <summary>
        /// Locator for the entity the dialog was opened on. InitializeEntityLocator fills it, and
        /// it is the only locator used for the default, context-selected-item, source.
        /// </summary>
        private readonly Renletec.DAL.Services.ExchangeDataLocator m_entityLocator = new Renletec.DAL.Services.ExchangeDataLocator();

        /// <summary>
        /// Filled once by SetReportParameters and applied to every report that gets loaded.
        /// </summary>
        private readonly List<ReportParameter> m_reportParams = new List<ReportParameter>();
        private readonly DelegateCommandManager m_cmdManager = new DelegateCommandManager();
        private readonly DataCollector m_dataCollector;
        private ReportSource m_reportSource;

        private ReportViewer m_reportViewer;
        /// <summary>
        /// Guards m_reportViewer, m_isBusy and m_isDisposed, which are touched both by the UI
        /// thread and by worker loads.
        /// </summary>
        private readonly object m_syncRoot = new object();
        /// <summary>
        /// Each worker task holds this lock for its whole load. Two loads therefore never fill a
        /// LocalReport at the same time, and a later selection waits for the earlier load to
        /// finish.
        /// </summary>
        private readonly object m_loadLock = new object();
        /// <summary>
        /// Context of the latest selection. A finished load whose context is not this reference is
        /// thrown away.
        /// </summary>
        private ReportContext m_currentCtx;
        private System.Globalization.CultureInfo m_currentLang = System.Globalization.CultureInfo.InvariantCulture;
        /// <summary>
        /// Parent of a specific UI culture, or null when the UI culture is already neutral. With
        /// this, a report tagged "de" still matches a "de-CH" UI.
        /// </summary>
        private System.Globalization.CultureInfo m_currentNeutralLang;
        /// <summary>
        /// Index into kZoomFactors; the starting value 3 selects 100 percent.
        /// </summary>
        private int m_idxZoom = 3;
        private bool m_isBusy;
        private bool m_isDisposed;

        private IResource m_selectedReport;
        /// <summary>
        /// Report list that is built lazily. It is replaced when the data source changes after it
        /// has been read, so the next read filters again with the new maximum report type.
        /// </summary>
        private Lazy<IList<IResource>> m_reportFilter;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Context must not be null, because InitializeEntityLocator reads its ids. AppService must
        /// not be null either, since the data collector is initialized in its temp folder. The
        /// services are stored first because SetReportParameters reads AppService and
        /// SettingsService.
        /// </summary>
        public PrintViewModel(ContextManager context, IApplicationService appService, IInteractivityService interactivityService,
            ISettingsManager settingsManager, ILibrarian libService, bool disableDataSourceSelector,
            ISearchResultProvider searchResultProvider = null)
        {
            DisableDataSourceSelector = disableDataSourceSelector;
            AppService = appService;
            InteractionService = interactivityService;
            SettingsService = settingsManager;
            Context = context;
            LibService = libService;
            SearchList = searchResultProvider;

            ReportItemsSource = ReportSource.ContextSelectedItem;

            m_dataCollector = new DataCollector(context);
            m_dataCollector.Initialize(AppService.TempFolder);

            // Culture and locator must be set before FilterReports runs, since the filter matches
            // on language and on which ids the locator holds.
            InitializeCulture();
            InitializeEntityLocator();
            SetReportParameters();

            m_reportFilter = new Lazy<IList<IResource>>(FilterReports);

            // Each command is later fetched by name through the command properties below. Every
            // viewer-dependent predicate returns false while no viewer is attached.
            m_cmdManager.RegisterCommand(kCmdNameCancel, new DelegateCommand(OnCancelExecute));
            m_cmdManager.RegisterCommand(kCmdNameZoom, new DelegateCommand<ReportZoom?>(OnZoomExecute, OnZoomCanExecute));
            m_cmdManager.RegisterCommand(kCmdNameNavigate, new DelegateCommand<ReportNavigation?>(OnNavigateExecute, OnNavigateCanExecute));
            m_cmdManager.RegisterCommand(kCmdNamePrint, new DelegateCommand(OnPrintExecute, OnPrintCanExecute));
            m_cmdManager.RegisterCommand(kCmdNameExport, new DelegateCommand(OnExportExecute, OnExportCanExecute));
            m_cmdManager.RegisterCommand(kCmdNameMail, new DelegateCommand(OnMailExecute, OnMailCanExecute));
            m_cmdManager.RegisterCommand(kCmdNameSelectReport, new DelegateCommand<Resource>(OnSelectReportExecute, OnSelectReportCanExecute));
            m_cmdManager.RegisterCommand(kCmdNameSelectReportSource, new DelegateCommand<ReportSource?>(OnSelectReportSourceExecute, OnSelectReportSourceCanExecute));
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Optional. GetReportSourceParameterValue returns an empty string when it is null.
        /// </summary>
        private Renletec.Infrastructure.ISearchResultProvider SearchList { get; set; }

        public ISettingsManager SettingsService { get; private set; }

        public IApplicationService AppService { get; private set; }

        public IInteractivityService InteractionService { get; private set; }

        public ContextManager Context { get; private set; }

        public ILibrarian LibService { get; private set; }

        /// <summary>
        /// Setting a different viewer removes the event handlers from the old one and resets it,
        /// then configures the new one. Setting the same viewer does nothing, and setting null
        /// detaches the viewer completely, which Cancel and Dispose rely on.
        /// </summary>
        public ReportViewer CurrentViewer
        {
            get
            {
                ReportViewer viewer = null;
                Interlocked.Exchange(ref viewer, m_reportViewer);
                return viewer;
            }
            set
            {
                // Detaching and attaching happen under m_syncRoot, the same lock
                // ReportProcessingComplete uses to check whether a viewer is still present.
                lock (m_syncRoot)
                {
                    if (m_reportViewer != null)
                    {
                        if (m_reportViewer.Equals(value))
                            return;

                        DetachReportEvents();
                    }

                    m_reportViewer = value;
                    if (m_reportViewer != null)
                    {
                        CustomizeReportViewer();
                    }
                }

                // Raised for every command outside the lock, because SelectReport's can-execute
                // also depends on CurrentViewer.
                m_cmdManager.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Built on first read by FilterReports. It is null when there is no librarian or report
        /// browser.
        /// </summary>
        public IList<IResource> ReportResources
        {
            get { return m_reportFilter.Value; }
        }

        /// <summary>
        /// Assigning a selection runs SelectReportCommand directly, so binding a list's selection
        /// here starts a load. Reselecting the same value does not reload, and when no viewer is
        /// attached or the value is not a report resource, only the field changes.
        /// </summary>
        public IResource SelectedReport
        {
            get { return m_selectedReport; }
            set
            {
                if (m_selectedReport == value)
                    return;

                m_selectedReport = value;
                if (SelectReportCommand.CanExecute(m_selectedReport))
                {
                    SelectReportCommand.Execute(m_selectedReport);
                }
            }
        }

        public bool DisableDataSourceSelector { get; private set; }

        /// <summary>
        /// Changing the source rebuilds the filter only if it was already built, then notifies both
        /// properties so the bound list reads ReportResources again. The current report is not
        /// reloaded; a load that starts later reads the new source.
        /// </summary>
        public ReportSource ReportItemsSource
        {
            get { return m_reportSource; }
            set
            {
                if (value == m_reportSource)
                    return;

                m_reportSource = value;
                if (m_reportFilter.IsValueCreated)
                {
                    m_reportFilter = new Lazy<IList<IResource>>(FilterReports);
                }

                NotifyPropertyChanged("ReportItemsSource");
                NotifyPropertyChanged("ReportResources");
            }
        }

        /// <summary>
        /// Returns 0 while no viewer is attached. RenderingComplete and navigation raise the change
        /// notification for it.
        /// </summary>
        public int CurrentPage
        {
            get
            {
                lock (m_syncRoot)
                {
                    return (m_reportViewer == null) ? 0 : m_reportViewer.CurrentPage;
                }
            }
        }

        public int TotalPages
        {
            get
            {
                lock (m_syncRoot)
                {
                    return (m_reportViewer == null) ? 0 : m_reportViewer.GetTotalPages();
                }
            }
        }

        /// <summary>
        /// Written from worker loads as well as from the UI thread, hence the lock. The
        /// notification is raised on every set, even when the value did not change, and on the
        /// thread that sets it.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                lock (m_syncRoot)
                {
                    return m_isBusy;
                }
            }
            set
            {
                lock (m_syncRoot)
                {
                    if (m_isBusy != value)
                    {
                        m_isBusy = value;
                    }
                }
                NotifyPropertyChanged("IsBusy");
            }
        }

        #endregion Properties

        #region Commands

        public System.Windows.Input.ICommand CancelCommand
        {
            get { return m_cmdManager[kCmdNameCancel]; }
        }

        public System.Windows.Input.ICommand ZoomCommand
        {
            get { return m_cmdManager[kCmdNameZoom]; }
        }

        public System.Windows.Input.ICommand NavigateCommand
        {
            get { return m_cmdManager[kCmdNameNavigate]; }
        }

        public System.Windows.Input.ICommand PrintCommand
        {
            get { return m_cmdManager[kCmdNamePrint]; }
        }

        public System.Windows.Input.ICommand ExportCommand
        {
            get { return m_cmdManager[kCmdNameExport]; }
        }

        public System.Windows.Input.ICommand MailCommand
        {
            get { return m_cmdManager[kCmdNameMail]; }
        }

        public System.Windows.Input.ICommand SelectReportCommand
        {
            get { return m_cmdManager[kCmdNameSelectReport]; }
        }

        public System.Windows.Input.ICommand SelectReportSourceCommand
        {
            get { return m_cmdManager[kCmdNameSelectReportSource]; }
        }

        #endregion Commands

        #region Protected/Internal Methods

        /// <summary>
        /// Builds the parameter list shared by every report: application name and version, company
        /// location, a combined address, and the current user and machine names. When no settings
        /// manager is given, the company values are those of a fresh LocationSettings instance.
        /// </summary>
        private void SetReportParameters()
        {
            m_reportParams.Clear();

            if (AppService != null)
            {
                m_reportParams.Add(new ReportParameter("AppName", AppService.ProductName));
                m_reportParams.Add(new ReportParameter("AppVersion", AppService.ProductVersion.ToString()));
            }
            else
            {
                // Fixed fallback name and version, used when no application service is supplied.
                m_reportParams.Add(new ReportParameter("AppName", "Taltefen"));
                m_reportParams.Add(new ReportParameter("AppVersion", "1.4.0.0"));
            }

            var company = InstanceOf<LocationSettings>.Create();
            if (SettingsService != null)
            {
                company.Load(SettingsService);
            }
            m_reportParams.Add(new ReportParameter("CompanyName", company.CompanyName));
            m_reportParams.Add(new ReportParameter("CompanyCountry", company.Country));
            m_reportParams.Add(new ReportParameter("CompanyZIP", company.Zip));
            m_reportParams.Add(new ReportParameter("CompanyCity", company.City));
            m_reportParams.Add(new ReportParameter("CompanyStreet", company.Street));

            // Starts from the company name and appends street, ZIP and city through AppendString,
            // with the separator characters given in each call.
            var sb = new StringBuilder(company.CompanyName);
            sb.AppendString(company.Street, ',');
            sb.AppendString(company.Zip, ',');
            sb.AppendString(company.City, ' ');

            m_reportParams.Add(new ReportParameter("CompanyAddress", sb.ToString()));

            m_reportParams.Add(new ReportParameter("AppUser", Environment.UserName));
            m_reportParams.Add(new ReportParameter("AppPC", Environment.MachineName));
        }

        /// <summary>
        /// Sets print layout and full-page zoom, then resets the viewer and subscribes to the
        /// status and rendering events. Those events drive command refresh and the page-count
        /// notifications.
        /// </summary>
        private void CustomizeReportViewer()
        {
            if (m_reportViewer == null)
                return;

            m_reportViewer.SetDisplayMode(DisplayMode.PrintLayout);
            m_reportViewer.ZoomMode = Microsoft.Reporting.WinForms.ZoomMode.FullPage;
            m_reportViewer.Reset();
            m_reportViewer.StatusChanged += new EventHandler<EventArgs>(ReportViewer_StatusChanged);
            m_reportViewer.RenderingComplete += new RenderingCompleteEventHandler(ReportViewer_RenderingComplete);
        }

        /// <summary>
        /// Also removes the SubreportProcessing handler that UpdateReportImpl attaches for each
        /// load, then resets the viewer so it no longer shows the old report.
        /// </summary>
        private void DetachReportEvents()
        {
            if (m_reportViewer == null)
                return;

            m_reportViewer.StatusChanged -= ReportViewer_StatusChanged;
            m_reportViewer.RenderingComplete -= ReportViewer_RenderingComplete;
            m_reportViewer.LocalReport.SubreportProcessing -= LocalReport_SubreportProcessing;
            m_reportViewer.Reset();
        }

        /// <summary>
        /// For a UI culture of "de-CH" the neutral language becomes "de". For a neutral UI culture
        /// such as "de" it stays null, so only an exact or invariant match counts.
        /// </summary>
        private void InitializeCulture()
        {
            m_currentLang = System.Threading.Thread.CurrentThread.CurrentUICulture;
            m_currentNeutralLang = m_currentLang.IsNeutralCulture ? null : m_currentLang.Parent;
        }

        /// <summary>
        /// Empty order or production GUIDs become null. Later code uses HasValue to tell how deep
        /// the context reaches, while the client id is copied as it is.
        /// </summary>
        private void InitializeEntityLocator()
        {
            m_entityLocator.UidClient = Context.UidClient;
            m_entityLocator.UidOrder = (Guid.Empty != Context.UidOrder) ? Context.UidOrder : new Guid?();
            m_entityLocator.UidProduction = (Guid.Empty != Context.UidProduction) ? Context.UidProduction : new Guid?();
        }

        /// <summary>
        /// For search results this returns the provider's ResultSource. Otherwise it writes a label
        /// and the client id, adds the order id only for the selected-item or productions source,
        /// and adds the production id only for the selected item, ending each id segment with ';'.
        /// For example, ContextOrders with an order and a production in context writes only the
        /// label and the client segment.
        /// </summary>
        private string GetReportSourceParameterValue(ReportSource reportSource)
        {
            if (ReportSource.SearchResults == reportSource)
            {
                if (this.SearchList == null) {
                    return string.Empty;
                }

                return SearchList.ResultSource;
            }
            else
            {
                var sb = new StringBuilder();
                sb.AppendFormat("{0} - ", Strings.ID_SOURCE_ENTITY);
                sb.AppendFormat(Format.ID_FMT_CLIENT_ID, Context.Client.Id);
                sb.Append(';');

                if (m_entityLocator.UidOrder.HasValue)
                {
                    if (ReportSource.ContextSelectedItem == reportSource 
                        || ReportSource.ContextProductions == reportSource)
                    {
                        sb.AppendFormat(Format.ID_FMT_ORDER_ID, Context.Order.Id);
                        sb.Append(';');
                    }
                }

                if (m_entityLocator.UidProduction.HasValue)
                {
                    if (ReportSource.ContextSelectedItem == reportSource)
                    {
                        sb.AppendFormat(Format.ID_FMT_PRODUCTION_ID, Context.Production.Id);
                        sb.Append(';');
                    }
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Reports without a language, or tagged with the invariant instance, match any UI.
        /// Otherwise the UI culture or its parent must match. With a "de-CH" UI, "de-CH" and "de"
        /// match, while "de-DE" and "fr" do not.
        /// </summary>
        private bool MatchReportLanguage(System.Globalization.CultureInfo lang)
        {
            if (lang == null)
                return true;

            if (ReferenceEquals(lang, System.Globalization.CultureInfo.InvariantCulture) || lang.Equals(m_currentLang))
                return true;

            if (m_currentNeutralLang != null && lang.Equals(m_currentNeutralLang))
                return true;

            return false;
        }

        /// <summary>
        /// Resets the viewer on the UI thread so the previous report disappears at once; a null
        /// resource leaves the viewer empty. Each call sets a new context as current before
        /// queueing, which makes any load still running stale.
        /// </summary>
        private void UpdateReport(ReportResource resource)
        {
            if (m_reportViewer == null)
                return;

            m_reportViewer.Reset();

            if (resource == null)
                return;

            var ctx = new ReportContext(resource, m_reportViewer.LocalReport);
            m_currentCtx = ctx;
            // Not awaited. UpdateReportImpl catches its own exceptions and reports them through
            // the posted result. Loads run one at a time.
            System.Threading.Tasks.Task.Run(() => { lock (m_loadLock) { UpdateReportImpl(ctx); } });
        }

        /// <summary>
        /// Runs on a thread-pool thread under m_loadLock. It loads the definition and subreports
        /// before setting parameters and data sources, picks locators for the current source, and
        /// builds the typed data set. Any exception becomes an error result, and whatever the
        /// outcome, the result is posted to the UI thread.
        /// </summary>
        private void UpdateReportImpl(ReportContext ctx)
        {
            ReportProcessingResult result = null;

            IsBusy = true;

            try
            {
                using (var stream = new MemoryStream())
                {
                    ctx.Resource.Library.ResourceAccessor.ReadResource(ctx.Resource.ResourceUrl, stream);
                    ctx.Report.LoadReportDefinition(stream);
                }

                LoadSubreportDefinitions(ctx.Resource, ctx.Report);
                ctx.Report.SetParameters(m_reportParams);
                ctx.Report.DisplayName = ctx.Resource.ResourceName;

                // Orders and productions from the context become one locator per item through
                // CreateLocatorList. Search results come from the provider, and any other source
                // uses the single context locator.
                IList<ExchangeDataLocator> dataLocator;
                switch (ReportItemsSource)
                {
                    case ReportSource.ContextOrders:
                        dataLocator = DataCollector.CreateLocatorList(Context.ClientOrders, Context, ctx.Resource.ReportType);
                        break;

                    case ReportSource.ContextProductions:
                        dataLocator = DataCollector.CreateLocatorList(Context.OrderProductions, Context, ctx.Resource.ReportType);
                        break;

                    case ReportSource.SearchResults:
                        dataLocator = DataCollector.CreateLocatorList(SearchList.CurrentResults, ctx.Resource.ReportType);
                        break;

                    default:
                        dataLocator = new List<ExchangeDataLocator>() { m_entityLocator };
                        break;
                }

                // Describes which entities the data came from, as built by
                // GetReportSourceParameterValue.
                ctx.Report.SetParameters(new ReportParameter("ReportSource", GetReportSourceParameterValue(ReportItemsSource)));

                if (dataLocator != null)
                {
                    var dataSet = FillDataSet(ctx.Resource.ReportType, dataLocator);
                    if (dataSet != null)
                    {
                        // Only the "Report" table is bound, under the name "ReportDS", which the
                        // report definition has to use. The subreport handler is attached for each
                        // load and removed again in RenderingComplete.
                        ctx.Report.DataSources.Add(new ReportDataSource("ReportDS", dataSet.Tables["Report"]));
                        ctx.Report.SubreportProcessing += new SubreportProcessingEventHandler(LocalReport_SubreportProcessing);
                        result = new ReportProcessingResult(dataSet);
                    }
                }

                // When no data set was built, an empty result is posted, and it clears the viewer
                // in ReportProcessingComplete.
                if (result == null)
                {
                    result = new ReportProcessingResult();
                }
            }
            catch (Exception ex)
            {
                result = new ReportProcessingResult(ex);
            }

            // The result travels as the post's state argument, and the check runs on the UI
            // thread, where m_currentCtx is assigned.
            m_syncCtx.Post(delegate(object state)
            {
                // A newer selection replaced this load, so its result is dropped.
                if (!ReferenceEquals(ctx, m_currentCtx))
                {
                    if (result.Data != null)
                    {
                        result.Data.Dispose();
                    }
                    return;
                }
                ReportProcessingComplete(state);
            }, result);
        }

        /// <summary>
        /// Runs on the UI thread and clears the busy flag first. If the view model is disposed or
        /// no viewer is attached, the data set is disposed and nothing is shown. An error is shown
        /// as a message; data triggers RefreshReport before the data set is disposed; an empty
        /// result resets the viewer.
        /// </summary>
        private void ReportProcessingComplete(object state)
        {
            var result = (ReportProcessingResult)state;

            IsBusy = false;

            lock (m_syncRoot)
            {
                if (m_isDisposed || m_reportViewer == null)
                {
                    if (result.Data != null)
                    {
                        result.Data.Dispose();
                    }
                    return;
                }
            }

            if (result.IsError)
            {
                InteractionService.SafeShowMessage(Renletec.Common.Resources.Messages.ID_E_LOAD_FAILED, MessageBoxButton.OK, MessageBoxImage.Hand, result.Error);
            }
            else
            {
                if (result.Data != null)
                {
                    CurrentViewer.RefreshReport();
                    result.Data.Dispose();
                }
                else
                {
                    CurrentViewer.Reset();
                }
            }
        }

        /// <summary>
        /// One buffer is reused for all subreports, and SetLength(0) empties it before each read so
        /// bytes from a longer earlier subreport cannot remain. Subreports missing from the library
        /// are skipped. One whose definition fails to load is skipped without a message, and the
        /// main report still loads.
        /// </summary>
        private static void LoadSubreportDefinitions(ReportResource resource, LocalReport report)
        {
            if (resource.Subreports.Count == 0)
                return;

            using (var stream = new MemoryStream())
            {
                foreach (var s in resource.Subreports)
                {
                    if (resource.Library.ResourceAccessor.ContainsResource(s.Uri))
                    {
                        stream.SetLength(0);
                        resource.Library.ResourceAccessor.ReadResource(s.Uri, stream);
                        RdlcHelper.CustomizeSubReportFromDefinition(stream, s);

                        try
                        {
                            report.LoadSubreportDefinition(s.Name, stream);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks the typed data set for the report type and has the collector fill it from the
        /// locators. A null source, or a type outside the three cases, returns null, and
        /// UpdateReportImpl treats that as no data.
        /// </summary>
        private DataSet FillDataSet(ReportType reportType, IEnumerable<ExchangeDataLocator> source)
        {
            if (source == null)
            {
                return null;
            }

            DataSet ds = null;
            switch (reportType)
            {
                case ReportType.Client:
                    {
                        var dsClient = new ClientDS();
                        m_dataCollector.Collect(dsClient, source);
                        ds = dsClient;
                    }
                    break;

                case ReportType.Order:
                    {
                        var dsOrder = new OrderDS();
                        m_dataCollector.Collect(dsOrder, source);
                        ds = dsOrder;
                    }
                    break;

                case ReportType.Production:
                    {
                        var dsProduction = new ProductionDS();
                        m_dataCollector.Collect(dsProduction, source);
                        ds = dsProduction;
                    }
                    break;
            }

            return ds;
        }

        /// <summary>
        /// Renders the current viewer's local report in the given format straight into the caller's
        /// stream. The callback hands back that same stream for every stream requested, and the
        /// warnings are dropped. The caller owns the stream and closes it, and a viewer must be
        /// attached.
        /// </summary>
        private void RenderReport(string format, Stream outStream)
        {
            Warning[] warnings;
            m_reportViewer.LocalReport.Render(format, null,
                delegate(string name, string extension, Encoding encoding, string mimeType, bool willSeek)
                {
                    return outStream;
                },
                out warnings);
        }

        /// <summary>
        /// Uses the loaded report's display name, made valid as a file name and given a timestamp
        /// with the extension; a viewer must be attached.
        /// </summary>
        private string GetDefaultReportFileName(string extension)
        {
            return (m_reportViewer.LocalReport.DisplayName.ValidateFileName()).CreateTimeStamppedFileName(extension);
        }

        /// <summary>
        /// Returns null when there is no librarian or report browser. Otherwise it returns a
        /// snapshot of the browser's report resources that match the UI language and whose type
        /// does not exceed the source's maximum. The comparison uses the enum's numeric values, so
        /// with the ContextOrders source, production reports are hidden.
        /// </summary>
        private IList<IResource> FilterReports()
        {
            var reportBrowser = (LibService != null) 
                ? (ResourceBrowser)LibService[WellKnownBrowsers.ReportBrowser] 
                : null;

            if (reportBrowser == null)
            {
                return null;
            }

            var maxReportType = GetMaxSupportedReportType(ReportItemsSource);
            return reportBrowser.ResourceView.Where(delegate(IResource r)
            {
                var report = r as ReportResource;
                return (report != null) && MatchReportLanguage(report.Language) &&
                    !(report.ReportType > maxReportType);
            }).ToList();
        }

        #endregion Protected/Internal Methods

        #region Handling of UI actions

        /// <summary>
        /// The orders list allows Order and the productions list allows Production, while search
        /// results derive their level from the result type. Any other source uses the deepest level
        /// the context locator holds: a production id gives Production, otherwise an order id gives
        /// Order, otherwise Client.
        /// </summary>
        private ReportType GetMaxSupportedReportType(ReportSource source)
        {
            switch (source)
            {
                case ReportSource.ContextOrders:
                    return ReportType.Order;

                case ReportSource.ContextProductions:
                    return ReportType.Production;

                case ReportSource.SearchResults:
                    return DataCollector.ReportTypeFromSourceType(SearchList.CurrentResults);
            }

            if (m_entityLocator.UidProduction.HasValue)
            {
                return ReportType.Production;
            }

            if (m_entityLocator.UidOrder.HasValue)
            {
                return ReportType.Order;
            }

            return ReportType.Client;
        }

        #region Cancel command

        /// <summary>
        /// The viewer is detached before the dialog closes, so its handlers are removed and it is
        /// reset.
        /// </summary>
        private void OnCancelExecute()
        {
            CurrentViewer = null;
            EndDialog(0);
        }

        #endregion Cancel command

        #region Zoom command

        /// <summary>
        /// A null argument or a missing viewer disables the command; otherwise the viewer's status
        /// decides.
        /// </summary>
        private bool OnZoomCanExecute(ReportZoom? zoom)
        {
            if (zoom == null || m_reportViewer == null)
            {
                return false;
            }

            return m_reportViewer.CurrentStatus.CanChangeZoom;
        }

        /// <summary>
        /// In percent mode, ZoomIn and ZoomOut step through kZoomFactors and stop at the ends; from
        /// full-page or page-width mode they jump to 100 percent. For example, ZoomIn at index 3
        /// gives 150, ZoomIn at 500 stays at 500, and ZoomOut from full page gives 100, not 75.
        /// </summary>
        private void OnZoomExecute(ReportZoom? zoom)
        {
            if (zoom.Value == ReportZoom.WholePage)
            {
                m_reportViewer.ZoomMode = Microsoft.Reporting.WinForms.ZoomMode.FullPage;
            }
            else if (zoom.Value == ReportZoom.PageWidth)
            {
                m_reportViewer.ZoomMode = Microsoft.Reporting.WinForms.ZoomMode.PageWidth;
            }
            else if (zoom.Value == ReportZoom.ZoomOut)
            {
                int factor = 0;

                if (m_reportViewer.ZoomMode == Microsoft.Reporting.WinForms.ZoomMode.Percent)
                {
                    if (m_idxZoom != 0)
                    {
                        --m_idxZoom;
                    }

                    factor = kZoomFactors[m_idxZoom];
                }
                else
                {
                    m_idxZoom = 3;
                    factor = kZoomFactors[m_idxZoom];
                }

                m_reportViewer.ZoomMode = Microsoft.Reporting.WinForms.ZoomMode.Percent;
                m_reportViewer.ZoomPercent = factor;
            }
            else if (zoom.Value == ReportZoom.ZoomIn)
            {
                int factor = 0;

                if (m_reportViewer.ZoomMode == Microsoft.Reporting.WinForms.ZoomMode.Percent)
                {
                    if (m_idxZoom < (kZoomFactors.Length - 1))
                    {
                        ++m_idxZoom;
                    }

                    factor = kZoomFactors[m_idxZoom];
                }
                else
                {
                    m_idxZoom = 3;
                    factor = kZoomFactors[m_idxZoom];
                }

                m_reportViewer.ZoomMode = Microsoft.Reporting.WinForms.ZoomMode.Percent;
                m_reportViewer.ZoomPercent = factor;
            }
        }

        #endregion Zoom command

        #region Navigation command

        private bool OnNavigateCanExecute(ReportNavigation? navigation)
        {
            if (navigation == null || m_reportViewer == null)
            {
                return false;
            }

            return m_reportViewer.CurrentStatus.CanNavigatePages;
        }

        /// <summary>
        /// Next and Prev keep the page within 1 and the total, while First and Last jump straight
        /// to the ends. CurrentPage is notified even when the page did not move. Can-execute
        /// ensures a viewer is present.
        /// </summary>
        private void OnNavigateExecute(ReportNavigation? navigation)
        {
            if (navigation.Value == ReportNavigation.Next)
            {
                if (m_reportViewer.CurrentPage < m_reportViewer.GetTotalPages())
                    m_reportViewer.CurrentPage++;
            }
            else if (navigation.Value == ReportNavigation.Prev)
            {
                if (m_reportViewer.CurrentPage > 1)
                    m_reportViewer.CurrentPage--;
            }
            else if (navigation.Value == ReportNavigation.First)
            {
                m_reportViewer.CurrentPage = 1;
            }
            else if (navigation.Value == ReportNavigation.Last)
            {
                m_reportViewer.CurrentPage = m_reportViewer.GetTotalPages();
            }

            NotifyPropertyChanged("CurrentPage");
        }

        #endregion Navigation command

        #region Print command

        /// <summary>
        /// Disabled while no viewer is attached, otherwise the viewer's print capability decides.
        /// </summary>
        private bool OnPrintCanExecute()
        {
            if (m_reportViewer == null)
            {
                return false;
            }

            return m_reportViewer.CurrentStatus.CanPrint;
        }

        private void OnPrintExecute()
        {
            m_reportViewer.PrintDialog();
        }

        #endregion Print command

        #region Export command

        private bool OnExportCanExecute()
        {
            if (m_reportViewer == null || InteractionService == null)
            {
                return false;
            }

            return m_reportViewer.CurrentStatus.CanExport;
        }

        /// <summary>
        /// Offers a timestamped PDF name in the default export folder. The chosen filter index maps
        /// to a renderer format: 0 is PDF, 1 is Excel Open XML, 2 is Word Open XML, matching
        /// kExportFilters. A failed write shows an error and stops, and only a written file is then
        /// opened with the shell "open" verb.
        /// </summary>
        private void OnExportExecute()
        {
            string fileName = GetDefaultReportFileName(".pdf");
            var d = InteractionService.SaveFileDialog(kExportFilters, fileName, 0,
                this.SettingsService.GetFolderEnsureLocation(AppFolder.DefaultExport), null);

            if (d == null || string.IsNullOrEmpty(d.Item1))
                return;

            string format = null;
            switch (d.Item2)
            {
                case 0:
                    format = "PDF"; // Pdf
                    break;

                case 1:
                    format = "EXCELOPENXML"; // Xlsx
                    break;

                case 2:
                    format = "WORDOPENXML"; // Docx
                    break;
            }

            try
            {
                // FileMode.Create overwrites an existing file of the same name.
                using (var outStream = new System.IO.FileStream(d.Item1, System.IO.FileMode.Create, FileAccess.ReadWrite))
                {
                    RenderReport(format, outStream);
                    outStream.Flush();
                }
            }
            catch (Exception ex)
            {
                InteractionService.SafeShowMessage(Resources.Messages.ID_E_EXPORT_FAILED, MessageBoxButton.OK,
                    MessageBoxImage.Hand, ex);
                return;
            }

            try
            {
                using (var proc = new Process())
                {
                    proc.StartInfo.FileName = d.Item1;
                    proc.StartInfo.UseShellExecute = true;
                    proc.StartInfo.Verb = "open";
                    proc.Start();
                }
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                var strMsg = string.Format(Resources.Messages.ID_W_NO_DEFAULT_VIEWER, d.Item1);
                InteractionService.SafeShowMessage(strMsg, MessageBoxButton.OK, MessageBoxImage.Exclamation, ex);
            }
            catch (Exception ex)
            {
                var strMsg = string.Format(Resources.Messages.ID_W_OPEN_FAILED, d.Item1);
                InteractionService.SafeShowMessage(strMsg, MessageBoxButton.OK, MessageBoxImage.Exclamation, ex);
            }
        }

        #endregion Export command

        #region Mail command

        /// <summary>
        /// Mail depends on the viewer's export capability, because it renders a PDF.
        /// </summary>
        private bool OnMailCanExecute()
        {
            if (m_reportViewer == null)
            {
                return false;
            }

            return m_reportViewer.CurrentStatus.CanExport;
        }

        /// <summary>
        /// Renders a PDF into the collector's temp folder and builds a MAPI message from the
        /// report's display name with the file attached. The client is added as recipient only for
        /// context sources with a non-blank email, named through ClientNameConverter. A
        /// MapiException shows no message, other errors show the export-failed message, and the
        /// temp file is deleted afterwards in every case.
        /// </summary>
        private void OnMailExecute()
        {
            string fileName = m_dataCollector.TempFolder.Combine(GetDefaultReportFileName(".pdf"));
            try
            {
                using (var outStream = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite))
                {
                    RenderReport("PDF", outStream);
                    outStream.Flush();
                }

                var msg = new MailMessage(m_reportViewer.LocalReport.DisplayName);
                msg.Files.Add(fileName);

                if (ReportItemsSource != ReportSource.SearchResults && !string.IsNullOrWhiteSpace(Context.Client.Email))
                {
                    msg.Recipients.Add(Context.Client.Email,
                        (string)new ClientNameConverter().Convert(Context.Client, typeof(string), null, null));
                }

                msg.ShowDialog();
            }
            catch (MapiException) { }
            catch (Exception ex)
            {
                InteractionService.SafeShowMessage(Resources.Messages.ID_E_EXPORT_FAILED, MessageBoxButton.OK,
                    MessageBoxImage.Hand, ex);
            }

            fileName.SafeDeleteFile();
        }

        #endregion Mail command

        #region Select report command

        /// <summary>
        /// Needs a ReportResource and an attached viewer. Because this reads CurrentViewer, the
        /// viewer setter raises can-execute changes for every command.
        /// </summary>
        private bool OnSelectReportCanExecute(Resource report)
        {
            return ((report as ReportResource) != null) && (CurrentViewer != null);
        }

        private void OnSelectReportExecute(Resource report)
        {
            if ((report as ReportResource) == null)
                return;

            UpdateReport(report as ReportResource);
        }

        #endregion Select report command

        #region Select report source command

        /// <summary>
        /// Can-execute rules out null, so Value has a value here. Going through the property runs
        /// its filter reset and notifications.
        /// </summary>
        private void OnSelectReportSourceExecute(ReportSource? arg)
        {
            ReportItemsSource = arg.Value;
        }

        private static bool OnSelectReportSourceCanExecute(ReportSource? arg)
        {
            return arg != null;
        }

        #endregion Select report source command

        #region Local event handlers

        /// <summary>
        /// Refreshes only the viewer-group commands, whose enabled state follows CurrentStatus.
        /// </summary>
        private void ReportViewer_StatusChanged(object sender, EventArgs e)
        {
            m_cmdManager.RaiseCanExecuteChanged(kCmdGroupReportViewer);
        }

        /// <summary>
        /// Also notifies the page properties once the page count is known. It removes the subreport
        /// handler from the rendering viewer's report, and UpdateReportImpl attaches it again on
        /// the next load.
        /// </summary>
        private void ReportViewer_RenderingComplete(object sender, RenderingCompleteEventArgs e)
        {
            m_cmdManager.RaiseCanExecuteChanged(kCmdGroupReportViewer);
            NotifyPropertyChanged("CurrentPage");
            NotifyPropertyChanged("TotalPages");

            var viewer = sender as ReportViewer;
            if (viewer != null)
            {
                viewer.LocalReport.SubreportProcessing -= LocalReport_SubreportProcessing;
            }
        }

        /// <summary>
        /// Serves only image subreports. It parses the first "ImageId" value as an integer, which
        /// throws if that value is not numeric, reads crop and image type from the parameters, and
        /// binds the collector's image cache as "ImageDS". Other subreports get no data from this
        /// handler.
        /// </summary>
        private void LocalReport_SubreportProcessing(object sender, SubreportProcessingEventArgs e)
        {
            if (!RdlcHelper.ContainsImageDataSource(e.DataSourceNames))
                return;

            int id = int.Parse(e.Parameters["ImageId"].Values[0]);
            var dsImageCache = m_dataCollector.GetImageDS(id, RdlcHelper.GetImageCropRect(e.Parameters), RdlcHelper.GetImageType(e.Parameters));
            e.DataSources.Add(new ReportDataSource("ImageDS", dsImageCache.ImageCache));
        }

        #endregion Local event handlers

        #endregion Handling of UI actions

        #region IDisposable Implementation

        /// <summary>
        /// The CurrentViewer setter takes m_syncRoot again inside this lock, which works because C#
        /// locks are reentrant on the same thread. After this, posted load results find the flag
        /// set and dispose their data, and the collector is disposed last.
        /// </summary>
        public void Dispose()
        {
            lock (m_syncRoot)
            {
                m_isDisposed = true;
                CurrentViewer = null;
            }

            m_dataCollector.Dispose();
        }

        #endregion IDisposable Implementation
    }
}
