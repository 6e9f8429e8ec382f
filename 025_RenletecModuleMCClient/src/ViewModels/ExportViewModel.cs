/*
 * Runs a three-page wizard dialog that exports productions to an exchange file: page 0 picks the
 * export mode, page 1 sets the target file and mail options, and page 2 shows progress. On the
 * destination page, Next builds a data set for the chosen mode, and StartExport checks it for
 * records, disk space and the target directory before starting ExportWorker on a background task.
 * The worker writes through the exchange writer and deletes the file when the export did not
 * succeed. It then clears the running flag under m_syncRoot and posts FinishExport to the captured
 * context, which closes the dialog and reports the result. Initialize narrows SupportedModes to
 * what the current production and search list allow, and StartCountEstimation fills the estimated
 * counts in the background.
 */
namespace Renletec.Module.MC.Client.ViewModels
{
    using Renletec.Common;
    using Renletec.Common.Data;
    using Renletec.Common.Params;
    using Renletec.Common.Prism;
    using Renletec.Common.Prism.Interactivity;
    using Renletec.Common.Prism.Services;
    using Renletec.Common.Resources;
    using Renletec.Common.Utility;
    using Renletec.Common.Utility.Mapi;
    using Renletec.DAL;
    using Renletec.DAL.Extensions;
    using Renletec.DAL.Models;
    using Renletec.DAL.Services;
    using Renletec.Infrastructure;
    using Renletec.Infrastructure.Extensions;
    using Renletec.Infrastructure.Interactivity;
    using Renletec.MC.Common;
    using Renletec.Module.MC.Client.Utility;
    using Prism.Commands;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Input;

    internal class ExportViewModel : DialogViewModel, IDataErrorInfo
    {
        /// <summary>
        /// Page indices are walked by incrementing and decrementing m_selectedPage, so they must
        /// stay consecutive and in wizard order.
        /// </summary>
        private const int kSelectModePage = 0;
        private const int kDestinationPage = 1;
        private const int kProgressPage = 2;

        private readonly DelegateCommand m_cmdNext;
        private readonly DelegateCommand m_cmdBack;
        private readonly DelegateCommand m_cmdCancel;
        private readonly DelegateCommand m_cmdBrowse;
        /// <summary>
        /// The parameter is nullable because a command parameter can be missing;
        /// OnSelectModeCanExecute rejects null, so the execute handler can read Value.
        /// </summary>
        private readonly DelegateCommand<MillCenterExportMode?> m_cmdSelectMode;

        private readonly ExportHelper m_helper;
        /// <summary>
        /// Default file name built once in the constructor, used as the initial path and as the
        /// suggestion in the save dialog.
        /// </summary>
        private readonly string m_fileName;

        private readonly DataValidationManager m_validationManager = new DataValidationManager();

        /// <summary>
        /// Guards the running and cancel flags shared between the UI commands and the background
        /// worker when the worker clears m_isRunning.
        /// </summary>
        private readonly object m_syncRoot = new object();
        /// <summary>
        /// Captured at construction, so FinishExport is posted back to the thread that created the
        /// view model.
        /// </summary>
        private readonly SynchronizationContext m_syncCtx = SynchronizationContext.Current;

        private int m_selectedPage;
        private int m_progress;
        private MillCenterExportMode m_exportMode = MillCenterExportMode.SelectedCustomer;
        private bool m_isRunning;
        /// <summary>
        /// Set by Cancel while an export runs; OnExportProgress returns its negation, so the
        /// writer's callback reports false once cancel is requested.
        /// </summary>
        private bool m_isCanceled;

        public ExportViewModel(MillCenterRegistration regInfo, Workflow workflow, ContextManager context,
            IExchangeDAService3 exchangeService, ISettingsManager settingsService, IExchangeFormatWriter exchangeWriter,
            IInteractivityService interactivityService, IValueConverter fileNameConverter)
        {
            this.Context = context;
            this.ExchangeDAService = exchangeService;
            this.SettingsService = settingsService;
            this.ExchangeWriter = exchangeWriter;
            this.InteractionService = interactivityService;

            this.RegistrationInfo = regInfo;
            // Starts with all three modes; Initialize removes those that the current context or
            // search list cannot serve.
            this.SupportedModes = MillCenterExportMode.SelectedCustomer
                | MillCenterExportMode.SelectedProductionOnly
                | MillCenterExportMode.SearchList;
            this.EstimatedItemsCount = null;
            this.EstimatedListItemsCount = null;

            // The registration's export mail address is the default recipient list; mail sending
            // stays off until the user enables it.
            this.EmailAddresses = this.RegistrationInfo.MillCenter.ExportEmail.Trim();
            this.SendMail = false;

            m_helper = new ExportHelper(regInfo, workflow);

            // Joins the helper prefix and the converter's result with an underscore, e.g. prefix
            // "A" and converted "B" give "A_B", then adds a time stamp and the exchange extension.
            m_fileName = String.Format("{0}_{1}",
                    m_helper.GetExportFilenamePrefix(), fileNameConverter.Convert(this, typeof(string), null, null));
            m_fileName = m_fileName.CreateTimeStamppedFileName(WellKnownFileFilters.kExchangeFileExtension);

            m_cmdNext = new DelegateCommand(this.OnNextExecute, this.OnNextCanExecute);
            m_cmdBack = new DelegateCommand(this.OnBackExecute, this.OnBackCanExecute);
            m_cmdCancel = new DelegateCommand(this.OnCancelExecute, this.OnCancelCanExecute);
            m_cmdBrowse = new DelegateCommand(this.OnBrowseExecute, this.OnBrowseCanExecute);
            m_cmdSelectMode = new DelegateCommand<MillCenterExportMode?>(this.OnSelectModeExecute, this.OnSelectModeCanExecute);

            // Set default error message for reusage
            m_validationManager.DefaultErrorMessage = Messages.ID_E_REQUIRED_FIELD;

            // Add validation rules
            m_validationManager.AddRule(PropertyExtensions.GetPropertyName<String>(() => this.FileName), () =>
            {
                // The only validation rule: FileName must not be empty or whitespace, which
                // OnNextCanExecute checks on the destination page.
                return !String.IsNullOrWhiteSpace(this.FileName);
            });
        }

        /// <summary>
        /// Cached event args avoid building the property name expression on every notification.
        /// </summary>
        private static readonly PropertyChangedEventArgs kSelectedPageArgs = PropertyExtensions
            .CreateEventArgs<ExportViewModel>(m => m.SelectedPage);

        public int SelectedPage { get { return m_selectedPage; } }

        public MillCenterRegistration RegistrationInfo { get; private set; }

        public String FileName { get; set; }

        public String EmailAddresses { get; set; }

        public MillCenterExportMode ExportMode { get { return m_exportMode; } }

        public MillCenterExportMode SupportedModes { get; private set; }

        public OrderEntity Order { get { return m_helper.Order; } }

        public Boolean SendMail { get; set; }

        private static readonly PropertyChangedEventArgs kProgressArgs = PropertyExtensions
            .CreateEventArgs<ExportViewModel>(m => m.Progress);

        public int Progress { get { return m_progress; } }

        private static readonly PropertyChangedEventArgs kEstimatedItemsCountArgs = PropertyExtensions
            .CreateEventArgs<ExportViewModel>(m => m.EstimatedItemsCount);

        public Int32? EstimatedItemsCount { get; private set; }

        private static readonly PropertyChangedEventArgs kEstimatedListItemsCountArgs = PropertyExtensions
            .CreateEventArgs<ExportViewModel>(m => m.EstimatedListItemsCount);

        public Int32? EstimatedListItemsCount { get; private set; }

        public ContextManager Context { get; private set; }

        public ISettingsManager SettingsService { get; private set; }

        public IExchangeFormatWriter ExchangeWriter { get; private set; }

        public IExchangeDAService3 ExchangeDAService { get; private set; }

        public IInteractivityService InteractionService { get; private set; }

        public ISearchResultProvider SearchList { get; set; }

        public ICommand NextCommand { get { return m_cmdNext; } }

        public ICommand BackCommand { get { return m_cmdBack; } }

        public ICommand CancelCommand { get { return m_cmdCancel; } }

        public ICommand BrowseCommand { get { return m_cmdBrowse; } }

        public ICommand SelectModeCommand { get { return m_cmdSelectMode; } }

        /// <summary>
        /// Runs on the thread pool, so the estimated count notifications are raised off the UI
        /// thread.
        /// </summary>
        public void StartCountEstimation()
        {
            Task.Run(() =>
            {
                this.ExportCountEstimationWorker();
            });
        }

        /// <summary>
        /// A page change alters the CanExecute result of Next, Back and Cancel, so all three are
        /// refreshed together.
        /// </summary>
        private void NotifyPageChanged()
        {
            this.NotifyPropertyChanged(kSelectedPageArgs);
            m_cmdNext.RaiseCanExecuteChanged();
            m_cmdBack.RaiseCanExecuteChanged();
            m_cmdCancel.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Wraps the provider in a collection that pages items on demand; it returns null when no
        /// exchange data service is set, which StartExport treats as no records.
        /// </summary>
        private IEnumerable<ExchangeDataLocator> GetChangeSet()
        {
            IItemsProvider<ExchangeDataLocator> exchangeDataProvider = this.CreateProductionItemsProvider();
            if (exchangeDataProvider == null)
            {
                return null;
            }
            return new VirtualizingCollection<ExchangeDataLocator>(exchangeDataProvider);
        }

        /// <summary>
        /// A single locator for the context's current production, sized with the mill mesh
        /// constant, so the disk space check counts one blob.
        /// </summary>
        private IEnumerable<ExchangeDataLocator> GetChangeSetFromCurrent()
        {
            return Enumerable.Repeat(new ExchangeDataLocator
            {
                UidClient = this.Context.UidClient,
                UidOrder = this.Context.UidOrder,
                UidProduction = this.Context.UidProduction,
                BlobSize = MillCenterConstants.kMillMeshSize,
                IdEntity = this.Context.Production.Id
            }, 1);
        }

        /// <summary>
        /// Lazily filters the search results to exportable items; it returns null when the results
        /// are not production search items.
        /// </summary>
        private IEnumerable<ExchangeDataLocator> GetChangesForSearchList()
        {
            var productions = this.SearchList.CurrentResults as IEnumerable<ProductionSearchItem>;
            if (productions == null)
            {
                return null;
            }

            return productions
                .Where(item => this.CanExportProduction(item))
                .Select(item => new ExchangeDataLocator
                    {
                        UidClient = item.UidClient,
                        UidOrder = item.UidOrder,
                        UidProduction = item.Uid,
                        BlobSize = MillCenterConstants.kMillMeshSize,
                        IdEntity = item.Id
                    });
        }

        private IItemsProvider<ExchangeDataLocator> CreateProductionItemsProvider()
        {
            if (this.ExchangeDAService == null)
            {
                return null;
            }
            // Queries the productions of the helper's client workflow that are in that workflow's
            // initial PCC state.
            return this.ExchangeDAService.GetMillCenterProductions(m_helper.ClientWorkflow.Uid,
                    m_helper.ClientWorkflow.GetInitialPCCState(), 0);
        }

        private bool CanExportProduction(ProductionEntity production)
        {
            return this.CanExportProduction(production.UidWorkflow, production.State, production.Action);
        }

        private bool CanExportProduction(ProductionSearchItem item)
        {
            return this.CanExportProduction(item.UidWorkflow, item.State, item.Action);
        }

        /// <summary>
        /// A production is exportable only when it belongs to the helper's client workflow, has
        /// action 0 and is in a production center state.
        /// </summary>
        private bool CanExportProduction(Guid uidWorkflow, Int32 state, Int32 action)
        {
            return uidWorkflow == m_helper.ClientWorkflow.Uid
                && action == 0
                    && WorkflowStates.IsProductionCenterState(state);
        }

        /// <summary>
        /// Called from the export worker with the percentage done; it stores the value and raises
        /// the change from that thread.
        /// </summary>
        private bool OnExportProgress(Int32 percentsDone)
        {
            m_progress = percentsDone;
            this.NotifyPropertyChanged(kProgressArgs);
            return !m_isCanceled;
        }

        /// <summary>
        /// Returns null after showing a message whenever a precondition fails; OnNextExecute uses
        /// null to stay on the destination page.
        /// </summary>
        private Task StartExport(IEnumerable<ExchangeDataLocator> dataSet)
        {
            if (dataSet == null || !dataSet.Any())
            {
                this.InteractionService.SafeShowMessage(Resources.Messages.ID_E_NO_RECORDS,
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return null;
            }

            var ctx = m_helper.CreateExportContext(dataSet);
            ctx.ProgressCallback = this.OnExportProgress;
            ctx.TempFolder = this.Context.AppService.TempFolder;
            ctx.SendEmail = this.SendMail;
            ctx.EmailAddresses = this.EmailAddresses;
            // The user's path is normalized and forced to the exchange extension before it is
            // checked and written.
            ctx.ExportFile = this.FileName
                .NormalizeFilePath()
                .EnsureFileExtension(WellKnownFileFilters.kExchangeFileExtension);

            // The required space is the sum of the locators' BlobSize, e.g. three items of the
            // mesh size need three times that size; the same amount is checked for the export
            // target (Item1) and the temp folder (Item2).
            UInt64 diskSpace = (ctx.Data).Sum(v => v.BlobSize);
            var check = PathExtensions.CheckDiskSpace(diskSpace, diskSpace, ctx.ExportFile, ctx.TempFolder);
            if (check.Item1 != DiskSpaceState.Ok || check.Item2 != DiskSpaceState.Ok)
            {
                string msg = null;
                if (check.Item1 == DiskSpaceState.NoDisk)
                {
                    msg = String.Format(CultureInfo.CurrentCulture, Resources.Messages.ID_E_EXPORT_NO_DISK, Path.GetPathRoot(ctx.ExportFile));
                }
                else if (check.Item1 == DiskSpaceState.NotEnoughSpace)
                {
                    msg = String.Format(CultureInfo.CurrentCulture, Resources.Messages.ID_E_EXPORT_DISK_SPACE, ((long)diskSpace).ByteSizeToString());
                }
                else if (check.Item2 == DiskSpaceState.NoDisk)
                {
                    msg = String.Format(CultureInfo.CurrentCulture, Resources.Messages.ID_E_EXPORT_NO_DISK, Path.GetPathRoot(ctx.TempFolder));
                }
                else if (check.Item2 == DiskSpaceState.NotEnoughSpace)
                {
                    msg = String.Format(CultureInfo.CurrentCulture, Resources.Messages.ID_E_EXPORT_DISK_SPACE_TEMP, ((long)diskSpace).ByteSizeToString());
                }
                // If a state is neither Ok, NoDisk nor NotEnoughSpace, no message is built and the
                // export still does not start.
                if (msg != null)
                {
                    this.InteractionService.SafeShowMessage(msg, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                return null;
            }

            // Creates the target directory if needed; failure stops the export before any file is
            // opened.
            if (!PathExtensions.EnsureDirectory(Path.GetDirectoryName(ctx.ExportFile)))
            {
                this.InteractionService.SafeShowMessage(Resources.Messages.ID_E_EXPORT_TARGET_DIR,
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }

            // The flags are reset before the task starts, so Cancel already sees a running export
            // and only sets the cancel flag instead of closing the dialog.
            m_isRunning = true;
            m_isCanceled = false;
            m_progress = 0;
            return Task.Factory.StartNew(() => this.ExportWorker(ctx));
        }

        /// <summary>
        /// Runs on a background thread; every path ends in exactly one EndExport call, with true
        /// only when writing finished without cancel.
        /// </summary>
        private void ExportWorker(ExportContext ctx)
        {
            try
            {
                // When BeginExport refuses, no file is created and the export ends as
                // unsuccessful.
                if (m_helper.BeginExport(ctx))
                {
                    using (FileStream fs = new FileStream(ctx.ExportFile, FileMode.Create, FileAccess.Write))
                    {
                        // The statistics are kept on the context for the success message in
                        // FinishExport.
                        ctx.Statictics = this.ExchangeWriter.Write(fs, ctx.Data, ctx.Metadata, ctx);
                    }
                    m_helper.EndExport(!ctx.IsCanceled);
                }
                else // Export is not possible
                {
                    m_helper.EndExport(false);
                }
            }
            catch (Exception exc)
            {
                // The exception is stored on the context so that FinishExport takes the error
                // branch instead of the UI thread seeing an unhandled exception.
                m_helper.EndExport(false);
                ctx.Error = exc;
            }

            // Remove invalid export file
            if (!ctx.Succeeded)
            {
                // Any unsuccessful run removes the partly written or empty export file.
                PathExtensions.SafeDeleteFile(ctx.ExportFile);
            }

            // After this, Cancel closes the dialog instead of flagging the worker, and
            // CanCloseDialog allows closing again.
            lock (m_syncRoot)
            {
                m_isRunning = false;
            }
            // FinishExport shows dialogs and closes the window, so it is posted to the captured
            // context instead of running on the worker thread.
            m_syncCtx.Post(this.FinishExport, ctx);
        }

        /// <summary>
        /// Checks error first, then cancel, then empty data; each of these closes the dialog with
        /// result 0, and only the success path ends with 1.
        /// </summary>
        private void FinishExport(object state)
        {
            var ctx = (ExportContext)state;
            if (ctx.IsError)
            {
                this.EndDialog(0);
                this.InteractionService.SafeShowMessage(Resources.Messages.ID_E_EXPORT_FAILED,
                    MessageBoxButton.OK, MessageBoxImage.Error, ctx.Error);
                return;
            }
            else if (ctx.IsCanceled)
            {
                this.EndDialog(0);
                this.InteractionService.SafeShowMessage(Resources.Messages.ID_S_EXPORT_CANCELED,
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            else if (!ctx.HasData)
            {
                this.EndDialog(0);
                this.InteractionService.SafeShowMessage(Resources.Messages.ID_E_NO_RECORDS,
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Create informational message
            StringBuilder msgBuilder = new StringBuilder();
            // The report is a header with the order id followed by the exported IDs; the same text
            // goes to the side file and the mail body.
            msgBuilder.AppendFormat(Resources.Formats.ID_FMT_EXPORT_REPORT, this.Order.Id);
            msgBuilder.AppendLine();
            ExportHelper.CreateIdList(ctx.Data, msgBuilder);

            // Write an IDs to the text file near export file
            try
            {
                // The ID list is written next to the export file with a .txt extension, e.g.
                // "x.ext" becomes "x.txt"; write errors are ignored.
                using (StreamWriter sw = new StreamWriter(Path.ChangeExtension(ctx.ExportFile, ".txt")))
                {
                    sw.Write(msgBuilder.ToString());
                }
            }
            catch (Exception)
            {
            }

            // Send an email notification
            if (ctx.SendEmail)
            {
                try
                {
                    // Opens a mail with the report as body and the export file attached; any
                    // failure is ignored so that the success message still appears.
                    MailMessage mail = new MailMessage
                        {
                            Body = msgBuilder.ToString(),
                            Subject = String.Format(Resources.Formats.ID_FMT_EMAIL_SUBJECT,
                                this.Order.Id, this.RegistrationInfo.Subscriber.Id, ctx.Metadata.CreationDate),
                            Files = { ctx.ExportFile }
                        };
                    mail.AddRecepients(ctx.EmailAddresses);
                    mail.Show();
                }
                catch (Exception)
                {
                }
            }

            // Show success message
            String msg = String.Format(CultureInfo.CurrentCulture, Resources.Messages.ID_S_EXPORT_FINISHED,
                this.Order.Id, ctx.Statictics.ProcessedProductions);
            // The dialog is closed with result 1 before the final message is shown.
            this.EndDialog(1);
            this.InteractionService.SafeShowMessage(msg, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Counts the items for the customer and search list modes so the mode page can show them;
        /// it runs off the UI thread.
        /// </summary>
        private void ExportCountEstimationWorker()
        {
            // Export items statistics
            var provider = this.CreateProductionItemsProvider();
            if (provider != null)
            {
                this.EstimatedItemsCount = provider.FetchCount();
                this.NotifyPropertyChanged(kEstimatedItemsCountArgs);
                // The provider is only needed for the count, so it is released right after
                // fetching it.
                provider.AsyncDispose();
            }

            // SearchList items statistics
            if (this.SupportedModes.HasFlag(MillCenterExportMode.SearchList))
            {
                // Relies on Initialize having kept the SearchList flag only when the results are
                // production search items.
                var productions = this.SearchList.CurrentResults as IEnumerable<ProductionSearchItem>;
                this.EstimatedListItemsCount = productions.Count(p => this.CanExportProduction(p));
                this.NotifyPropertyChanged(kEstimatedListItemsCountArgs);
            }
        }
       
        /// <summary>
        /// Next is disabled while exporting, and on the destination page it requires a valid file
        /// name.
        /// </summary>
        private bool OnNextCanExecute()
        {
            if (this.SelectedPage == kDestinationPage)
            {
                return m_validationManager.CheckRule("FileName");
            }
            else if (this.SelectedPage == kProgressPage)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// On the mode page, Next only fills a default file name; on the destination page, it
        /// starts the export and moves on only if StartExport returned a task.
        /// </summary>
        private void OnNextExecute()
        {
            // Initialize file name
            if (this.SelectedPage == kSelectModePage)
            {
                if (String.IsNullOrWhiteSpace(this.FileName))
                {
                    // The default path is set only when FileName is empty, so a path chosen
                    // earlier survives going back and forth.
                    this.FileName = this.SettingsService.GetFolderEnsureLocation(AppFolder.MillImports)
                        .Combine(m_fileName);
                    this.NotifyPropertyChanged(kFileNameArgs);
                }
            }
            // Start export on a destination page
            else if (SelectedPage == kDestinationPage)
            {
                IEnumerable<ExchangeDataLocator> dataSet = null;
                if (this.ExportMode == MillCenterExportMode.SelectedCustomer)
                {
                    dataSet = this.GetChangeSet();
                }
                else if (this.ExportMode == MillCenterExportMode.SelectedProductionOnly)
                {
                    dataSet = this.GetChangeSetFromCurrent();
                }
                else if (this.ExportMode == MillCenterExportMode.SearchList)
                {
                    dataSet = this.GetChangesForSearchList();
                }

                // A null task means a message was shown and the export did not start, so the page
                // stays where it is.
                if (this.StartExport(dataSet) == null)
                {
                    return;
                }
            }

            // Moves from mode to destination, or from destination to progress.
            m_selectedPage++;
            this.NotifyPageChanged();
        }

        private bool OnBackCanExecute()
        {
            // Back is allowed only from the destination page: there is nothing before page 0, and
            // the progress page cannot be left.
            return m_selectedPage != kSelectModePage && m_selectedPage != kProgressPage;
        }

        private void OnBackExecute()
        {
            m_selectedPage--;
            this.NotifyPageChanged();
        }

        private bool OnCancelCanExecute()
        {
            lock (m_syncRoot)
            {
                // While running, Cancel stays enabled until a cancel has been requested; otherwise
                // it is always enabled.
                return m_isRunning ? !m_isCanceled : true;
            }
        }

        private void OnCancelExecute()
        {
            lock (m_syncRoot)
            {
                // A running export is only flagged and stops through the progress callback; when
                // nothing runs, the dialog closes at once.
                if (m_isRunning)
                {
                    m_isCanceled = true;
                }
                else
                {
                    this.EndDialog(0);
                }
            }
        }

        private bool OnBrowseCanExecute()
        {
            return this.InteractionService != null && this.SettingsService != null;
        }

        private void OnBrowseExecute()
        {
            string dir;
            // The save dialog starts in the MillImports folder when no file is chosen yet,
            // otherwise in the current file's folder.
            if (String.IsNullOrWhiteSpace(this.FileName))
            {
                dir = this.SettingsService.GetFolderEnsureLocation(AppFolder.MillImports);
            }
            else
            {
                dir = Path.GetDirectoryName(this.FileName);
            }
            var filter = this.ExchangeWriter.CreateFileFilter();
            // An empty result means the dialog was dismissed, and the current file name is kept.
            string path = this.InteractionService.SafeSaveFileDialog(m_fileName, dir, filter);
            if (String.IsNullOrEmpty(path))
            {
                return;
            }
            this.FileName = path;
            this.NotifyPropertyChanged(kFileNameArgs);
        }

        private bool OnSelectModeCanExecute(MillCenterExportMode? value)
        {
            if (value == null)
            {
                return false;
            }
            // A mode can be selected only when its flag is still set in SupportedModes after
            // Initialize.
            return this.SupportedModes.HasFlag(value.Value);
        }

        private void OnSelectModeExecute(MillCenterExportMode? value)
        {
            m_exportMode = value.Value;
            this.NotifyPropertyChanged(kExportModeArgs);
            // Next is refreshed because the mode selection can affect which page actions are
            // available.
            m_cmdNext.RaiseCanExecuteChanged();
        }

        #region IDataErrorInfo
        /// <summary>
        /// Gets an error message indicating what is wrong with this object.
        /// </summary>
        public string Error
        {
            // No object-level error; validation is reported per property through the indexer.
            get { return String.Empty; }
        }

        private static readonly PropertyChangedEventArgs kFileNameArgs = PropertyExtensions
            .CreateEventArgs<ExportViewModel>(m => m.FileName);

        private static readonly PropertyChangedEventArgs kExportModeArgs = PropertyExtensions
            .CreateEventArgs<ExportViewModel>(m => m.ExportMode);

        /// <summary>
        /// Gets the error message for the property with the given name.
        /// </summary>
        /// <param name="columnName">column/property name</param>
        /// <returns>error message or <c>null</c></returns>
        public string this[string columnName]
        {
            get
            {
                // Each validation call from the binding also refreshes Next, so its enabled state
                // follows the current FileName.
                string errMsg = m_validationManager.RunRule(columnName);
                m_cmdNext.RaiseCanExecuteChanged();
                return errMsg;
            }
        }
        #endregion

        public void Initialize()
        {
            // The helper needs the context's production service before any export runs.
            m_helper.ProductionDAService = this.Context.ProductionDAService;

            // Removes the single production mode when no production is selected or it does not
            // meet the export rules.
            if (this.Context.UidProduction == Guid.Empty || !CanExportProduction(this.Context.Production))
			{
				this.SupportedModes &= ~MillCenterExportMode.SelectedProductionOnly;
			}

			// Removes the search list mode unless there is a non-empty result set of production
			// search items.
			if (this.SearchList == null || !(this.SearchList.CurrentResults is IEnumerable<ProductionSearchItem>) || this.SearchList.ResultCount == 0)
			{
				this.SupportedModes &= ~MillCenterExportMode.SearchList;
			}
        }

        public override Boolean CanCloseDialog()
        {
            // Closing is blocked only after cancel was requested and the export is still running.
            return this.OnCancelCanExecute();
        }
    }
}
