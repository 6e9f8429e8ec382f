using Renletec.Common.Prism;
using Renletec.Common.Prism.Commands;
using Renletec.Common.Prism.Interactivity;
using Renletec.Common.Prism.Services;
using Renletec.Common.Utility.Mapi;
using Renletec.Common.Xml;
using Renletec.DAL;
using Renletec.DAL.Extensions;
using Renletec.DAL.Models;
using Renletec.DAL.Services;
using Renletec.DAL.Xml;
using Renletec.Infrastructure;
using Renletec.Infrastructure.Converters;
using Renletec.Infrastructure.Extensions;
using Renletec.Infrastructure.Interactivity;
using Renletec.Infrastructure.Interactivity.ViewModels;
using Renletec.MC.Common;
using Renletec.Module.MC.Client.Converters;
using Renletec.Module.MC.Client.Orchestration;
using Renletec.Module.MC.Client.Utility;
using Renletec.Services;
using Prism.Commands;
using Prism.Events;
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace Renletec.Module.MC.Client.ViewModels
{
    /// <summary>
    /// Defines the MillCenter production workflow view-model.
    /// </summary>
    public class MillCenterOperationsViewModel : ContextViewModel, Common.Prism.Services.IZoneNavigationAware
    {
        #region Types

        /// <summary>
        /// Selects the default export mode: Production is tried first only while the production
        /// zone is active.
        /// </summary>
        private enum ViewScope
        {
            Default,
            Production
        }

        #endregion

        #region Fields

        /// <summary>
        /// Shared by every export dialog this view-model opens, since the converter keeps no
        /// per-export state here.
        /// </summary>
        private static readonly ExportFileNameConverter kFileNameConverter = new ExportFileNameConverter();

        private readonly DelegateCommand m_cmdExport;
        private readonly DialogRequest m_reqExport = new DialogRequest();
        private readonly DialogRequest m_reqSelectWorkflow = new DialogRequest();

        /// <summary>
        /// Set by OnNavigatedToZone and read when export starts, so the mode follows the zone most
        /// recently entered.
        /// </summary>
        private ViewScope m_scope;

        private SubscriptionToken m_tokenSettings;
        private SubscriptionToken m_tokenServiceStart;
        private SubscriptionToken m_tokenServiceStop;

        private readonly IExchangeFormatWriter m_writer;

        #endregion

        #region Constructors

        /// <summary>
        /// Initialize a new instance of <see cref="MillCenterOperationsViewModel"/> class.
        /// </summary>
        /// <param name="exchangeService">Service for data-exchange operations.</param>
        /// <param name="workflowService">Service for workflow mangement.</param>
        /// <param name="writer">Data-exchange serializer.</param>
        /// <param name="context">Production entity context manager.</param>
        /// <param name="eventAggregator">Application event-aggregator service.</param>
        /// <param name="interactivityService">Service that implements default interactivity workflow.</param>
        /// <param name="searchResultProvider">Search list provider.</param>
        /// <param name="settingsManager">Application settings service.</param>
        /// <exception cref="ArgumentNullException"><paramref name="exchangeService"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="workflowService"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="context"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="eventAggregator"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="interactivityService"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="settingsManager"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="searchResultProvider"/> is <see langword="null"/>.</exception>
        public MillCenterOperationsViewModel(IExchangeDAService3 exchangeService, IWorkflowDAService2 workflowService, IExchangeFormatWriter writer,
            ContextManager context, IEventAggregator eventAggregator, IInteractivityService interactivityService, ISearchResultProvider searchResultProvider,
            ISettingsManager settingsManager, IKeyBindingService keyService)
            : base(context, eventAggregator, interactivityService)
        {
            ExchangeDAService = exchangeService;
            WorkflowDAService = workflowService;
            SearchProvider = searchResultProvider;
            SettingsManager = settingsManager;
            m_writer = writer;

            // CanExecute depends on settings and service state, so it is re-raised from the
            // settings and service event handlers.
            m_cmdExport = new DelegateCommand(OnExportExecute, OnExportCanExecute);

            // Assigns a shortcut command.
            (keyService?.Shortcut["QuickAction.MCExport"]?.Command as Infrastructure.Interactivity.Accessibility.ShortcutZoneAwareCommand)
                ?.SetTargetCommand(ExportCommand);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the MC settings.
        /// </summary>
        public MCClientSettings Settings { get; } = InstanceOf<MCClientSettings>.Create();

        /// <summary>
        /// Gets the service for Data-exchange operations.
        /// </summary>
        public IExchangeDAService3 ExchangeDAService { get; private set; }

        /// <summary>
        /// Gets the service for workflow management.
        /// </summary>
        public IWorkflowDAService2 WorkflowDAService { get; private set; }

        /// <summary>
        /// Gets the search list provider.
        /// </summary>
        public ISearchResultProvider SearchProvider { get; private set; }

        /// <summary>
        /// Gets a service that defines an application level settings.
        /// </summary>
        public ISettingsManager SettingsManager { get; private set; }

        /// <summary>
        /// Gets the command for data-exchange operations.
        /// </summary>
        public ICommand ExportCommand => m_cmdExport;

        /// <summary>
        /// Gets an interaction client for view-model specific export option.
        /// </summary>
        public DialogRequest ExportRequest => m_reqExport;

        /// <summary>
        /// Gets an interaction client for workflow selector.
        /// </summary>
        public DialogRequest SelectWorkflowRequest => m_reqSelectWorkflow;

        #endregion

        #region Command methods

        /// <summary>
        /// Export needs loaded registration info, both DA services running at the required
        /// interface versions, and a writer. A service that stops or starts re-evaluates this
        /// through OnServiceEvent.
        /// </summary>
        private bool OnExportCanExecute()
        {
            return    Settings.RegistrationInfo != null // Ensures registration info.
                   && ExchangeDAService != null
                   && ExchangeDAService.IsRunning
                   && ExchangeDAService.IsInterfaceSupported(ExchangeDAVersion.RemoteProduction) // At least this version is supported.
                   && WorkflowDAService != null
                   && WorkflowDAService.IsRunning
                   && WorkflowDAService.IsInterfaceSupported(WorkflowDAVersion.Latest)
                   && m_writer != null;
        }

        /// <summary>
        /// Runs the workflow selection, prepares and estimates the export, picks a mode and shows
        /// the dialog. Cancelling the selector ends the command without opening anything.
        /// </summary>
        private void OnExportExecute()
        {
            // Falls back to the MillCenter client workflow, and forces the selector, when the
            // stored workflow uid is unknown.
            Workflow clientWorkflow = this.SelectWorkflow(Settings.UidWorkflow, m_reqSelectWorkflow, Settings.ShowWorkflowSelector);
            if (clientWorkflow == null)
                return; // No workflow selected.

            ExportViewModel viewModel = new ExportViewModel(Settings.RegistrationInfo, clientWorkflow, Context,
                                                            ExchangeDAService, SettingsManager, m_writer, InteractionService, kFileNameConverter)
                                            {
                                                SearchList = SearchProvider,
                                                SendMail = Settings.SendEmail
                                            };
            // Initialize runs before estimation and mode selection, which both act on the
            // initialized view-model.
            viewModel.Initialize();

            // Starts estimation and sets default export mode.
            viewModel.StartCountEstimation();
            // Production mode is used only in the production zone and only if the export
            // view-model accepts it; otherwise CompleteSet is executed unconditionally.
            if (m_scope == ViewScope.Production && viewModel.SelectModeCommand.CanExecute(MillCenterExportMode.Production))
                viewModel.SelectModeCommand.Execute(MillCenterExportMode.Production);
            else
                viewModel.SelectModeCommand.Execute(MillCenterExportMode.CompleteSet);

            // Pops-up the export window. Changes are committed (if MessageBoxResult=OK).
            int result = m_reqExport.ShowDialog(viewModel);
            // The context is refreshed only when the dialog returns OK, because only then have
            // changes been committed.
            if (result == (int) MessageBoxResult.OK)
                Context.RefreshContext(); // Refresh current context data.
        }

        #endregion

        #region IZoneNavigationAware interface implementation

        /// <inheritdoc />
        public void OnNavigatedToZone(string zoneID)
        {
            // The zone id is compared without regard to case, and any other id, including null,
            // resets the scope to Default.
            if ("ProductionZone".Equals(zoneID, StringComparison.OrdinalIgnoreCase))
                m_scope = ViewScope.Production;
            else
                m_scope = ViewScope.Default;
        }

        /// <inheritdoc />
        public void OnNavigatingFromZone(string zoneID)
        {
        }

        #endregion

        #region ContextViewModel overrides

        /// <inheritdoc />
        protected override void SubscribeEvents()
        {
            base.SubscribeEvents();

            // The subscriptions keep a strong reference and are delivered on the UI thread because
            // the handlers raise CanExecuteChanged on a UI-bound command.
            m_tokenSettings = EventAggregator.GetEvent<Common.Prism.Services.SettingsChangedEvent>().Subscribe(OnSettingsChanged, ThreadOption.UIThread, true);
            // The filter limits re-evaluation to the two services the export depends on, so starts
            // and stops of other services are ignored.
            m_tokenServiceStart = EventAggregator.GetEvent<ServiceStartedEvent>().Subscribe(OnServiceEvent, ThreadOption.UIThread, true, FilterServiceEvent);
            m_tokenServiceStop = EventAggregator.GetEvent<ServiceStoppedEvent>().Subscribe(OnServiceEvent, ThreadOption.UIThread, true, FilterServiceEvent);
        }

        /// <inheritdoc />
        protected override void UnubscribeEvents()
        {
            // Each token is unsubscribed from its own event type before the base class tears down,
            // mirroring SubscribeEvents in reverse.
            EventAggregator.GetEvent<Common.Prism.Services.SettingsChangedEvent>().Unsubscribe(m_tokenSettings);
            EventAggregator.GetEvent<ServiceStartedEvent>().Unsubscribe(m_tokenServiceStart);
            EventAggregator.GetEvent<ServiceStoppedEvent>().Unsubscribe(m_tokenServiceStop);

            m_tokenSettings = null;
            m_tokenServiceStart = null;
            m_tokenServiceStop = null;

            base.UnubscribeEvents();
        }

        /// <inheritdoc />
        protected override void InitializeContext()
        {
            base.InitializeContext();

            // Loads the settings once at context start, so CanExecute is correct before any
            // SettingsChangedEvent arrives.
            OnSettingsChanged(SettingsManager);
        }

        private void OnSettingsChanged(ISettingsManager manager)
        {
            Settings.Load(manager);
            m_cmdExport.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// The payload is unused. Any start or stop that passes the filter just re-evaluates export
        /// availability.
        /// </summary>
        private void OnServiceEvent(IServiceBase service)
        {
            m_cmdExport.RaiseCanExecuteChanged();
        }

        private bool FilterServiceEvent(IServiceBase service)
        {
            return service is IExchangeDAService3 || service is IWorkflowDAService2;
        }

        #endregion
    }

    /// <summary>
    /// Defines the MillCenter S&E production emulation routines.
    /// </summary>
    public class MillCenterSEOperationsViewModel : ContextViewModel
    {
        #region Fields

        private readonly DelegateCommand m_cmdExport;
        private readonly DialogRequest m_reqExport = new DialogRequest();
        private readonly DialogRequest m_reqSelectWorkflow = new DialogRequest();

        /// <summary>
        /// This view-model only uses the exchange service, with no workflow service, so its
        /// CanExecute checks just the editor and the registration.
        /// </summary>
        private readonly IExchangeDAService3 m_exchangeDA;
        private readonly IExchangeFormatWriter m_writer;
        private readonly ISettingsManager m_settingsManager;
        private readonly IEntityEditor m_orderEditor;
        
        private SubscriptionToken m_tokenSettings;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MillCenterSEOperationsViewModel"/> class.
        /// </summary>
        /// <param name="exchangeService">Service for data-exchange operations.</param>
        /// <param name="writer">Data-exchange serializer.</param>
        /// <param name="orderEditor">Registration order editor.</param>
        /// <param name="settingsManager">Application settings service.</param>
        /// <param name="context">Entity context manager.</param>
        /// <param name="interactivityService">Service that implements default interactivity workflow.</param>
        /// <param name="eventAggregator">Application event aggregator service.</param>
        public MillCenterSEOperationsViewModel(IExchangeDAService3 exchangeService, IExchangeFormatWriter writer, IEntityEditor orderEditor, ISettingsManager settingsManager,
            ContextManager context, IInteractivityService interactivityService, IEventAggregator eventAggregator)
            : base(context, eventAggregator, interactivityService)
        {
            m_exchangeDA = exchangeService;
            m_writer = writer;
            m_orderEditor = orderEditor;
            m_settingsManager = settingsManager;

            m_cmdExport = new DelegateCommand(OnExportExecute, OnExportCanExecute);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the MC settings.
        /// </summary>
        public MCClientSettings Settings { get; } = InstanceOf<MCClientSettings>.Create();

        /// <summary>
        /// Gets a command that exports order data.
        /// </summary>
        public ICommand ExportCommand => m_cmdExport;

        /// <summary>
        /// Gets an interaction client for view-model specific export option.
        /// </summary>
        public DialogRequest ExportRequest => m_reqExport;

        /// <summary>
        /// Gets an interaction client for workflow selector.
        /// </summary>
        public DialogRequest SelectWorkflowRequest => m_reqSelectWorkflow;

        /// <summary>
        /// Gets the current registration order editor.
        /// </summary>
        public IEntityEditor OrderEditor => m_orderEditor;

        #endregion

        #region Command methods

        /// <summary>
        /// Unlike the production view-model, this does not check service state, so the export may
        /// start while a service is down.
        /// </summary>
        private bool OnExportCanExecute()
        {
            return    m_orderEditor != null
                   && Settings.RegistrationInfo != null; // Ensures registration info.
        }

        // Export production entity with metrics to file format ready for P&R hot-folders.
        private async void OnExportExecute()
        {
            // The orchestration replaces the direct workflow selector, and a null result means the
            // user cancelled.
            var startOrchestration = new SEProductionStartOrchestration(this);
            var clientWorkflow = await startOrchestration.Run();
            if (clientWorkflow == null)
                return; // No workflow selected.

            // Now, allow pair pre-selection.
            {
                // No search list is given, and the file-name converter is built for each export
                // from the current client-name mode.
                ExportViewModel viewModel = new ExportViewModel(Settings.RegistrationInfo, clientWorkflow, Context, m_exchangeDA, m_settingsManager,
                                                                m_writer, InteractionService, new ExportFileNameSEConverter(Settings.ClientNameMode))
                {
                    SearchList = null,
                    SendMail = Settings.SendEmail
                };
                viewModel.Initialize();

                // For S&E sequences, enable Pxx mode.
                viewModel.SelectModeCommand.Execute(MillCenterExportMode.Production);

                // Pops-up the export window. Changes are committed.
                m_reqExport.ShowDialog(viewModel);
            }

            // Force rolling back the entire transaction sequence.
            Context.CancelProduction();
        }

        #endregion

        #region ContextViewModel overrides

        /// <inheritdoc />
        protected override void ActivateViewModel()
        {
            base.ActivateViewModel();

            // Activation re-evaluates the command because settings could have changed while this
            // view-model was inactive.
            m_cmdExport.RaiseCanExecuteChanged();
        }

        /// <inheritdoc />
        protected override void SubscribeEvents()
        {
            base.SubscribeEvents();
            m_tokenSettings = EventAggregator.GetEvent<Common.Prism.Services.SettingsChangedEvent>().Subscribe(OnSettingsChanged, ThreadOption.UIThread, true);
        }

        /// <inheritdoc />
        protected override void UnubscribeEvents()
        {
            EventAggregator.GetEvent<Common.Prism.Services.SettingsChangedEvent>().Unsubscribe(m_tokenSettings);
            m_tokenSettings = null;
            base.UnubscribeEvents();
        }

        /// <inheritdoc />
        protected override void InitializeContext()
        {
            base.InitializeContext();
            OnSettingsChanged(m_settingsManager);
        }

        private void OnSettingsChanged(ISettingsManager manager)
        {
            Settings.Load(manager);
            m_cmdExport.RaiseCanExecuteChanged();
        }

        #endregion
    }
}
