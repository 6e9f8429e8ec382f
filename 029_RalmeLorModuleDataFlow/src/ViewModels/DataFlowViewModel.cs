/*
 * Edits a single client and its order as one exchange file. New clears the dataset, then creates
 * and saves a fresh client and order. Load checks that a file holds exactly one client, reads it
 * into the dataset, and then loads the last client and order into the shared context. Save writes
 * the client's changes through the default writer. New, Load and command-line open requests first
 * call CommitChanges and stop if it fails. FilePath and IsDirty are announced again after each
 * operation and on every order event, and settings supply the station ID and the dialog folder.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using BLToolkit.EditableObjects;
using Renletec.Common;
using Renletec.Common.Data;
using Renletec.Common.Prism.Commands;
using Renletec.Common.Prism.Interactivity;
using Renletec.Common.Prism.Modularity;
using Renletec.Common.Prism.Services;
using Renletec.Common.Utility;
using Renletec.DAL;
using Renletec.DAL.Extensions;
using Renletec.DAL.Models;
using Renletec.DAL.Services;
using Renletec.Infrastructure.CommandLine;
using Renletec.Infrastructure.Interactivity;
using Renletec.Infrastructure.Interactivity.Accessibility;
using Renletec.Infrastructure.Interactivity.ViewModels;
using Renletec.Services;
using RalmeLor.Module.DataFlow.Services;
using RalmeLor.Services;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;

namespace RalmeLor.Module.DataFlow.ViewModels {
    public class DataFlowViewModel : EntityEditorViewModel, IZoneNavigationAware {
        public DataFlowViewModel(IExchangeFormatReader fileReader, IExchangeFormatWriter fileWriter, IDatasetManager dsManager, ContextManager context,
                IEventAggregator eventAggregator, IInteractivityService interactivityService, IApplicationService applicationService, ISettingsManager settingsManager,
                IKeyBindingService keyService) : base(context, eventAggregator, interactivityService, applicationService, settingsManager) {
            m_cmdManager = new DelegateCommandManager();
            m_settings = InstanceOf<DataFlowSettings>.Create();
            m_fileSelector = new ExchangeFileReaderSelector();
            m_defaultFileReader = fileReader;
            m_defaultFileWriter = fileWriter;
            m_dsManager = dsManager;
            m_settings.AppService = applicationService;
            // The save dialog filter pairs the default writer's format name with its file
            // extensions.
            m_writerFilter = new Tuple<string, string>(m_defaultFileWriter.FormatName, m_defaultFileWriter.FileExtensions);
            m_cmdManager.RegisterCommand(kCmdNew, new DelegateCommand(OnNewExecute));
            m_cmdManager.RegisterCommand(kCmdLoad, new DelegateCommand(OnLoadExecute));
            m_cmdManager.RegisterCommand(kCmdSave, new DelegateCommand(OnSaveExecute));
            m_cmdManager.RegisterCommand(kCmdSaveAs, new DelegateCommand(OnSaveAsExecute));

            // New, Load and Save are hooked into the global shortcuts for the "MeasurementZone"
            // zone only when a key service is given and the shortcut's command is a
            // ShortcutSwitchCommand; Save As gets no shortcut.
            if (keyService != null) {
                (keyService.Shortcut["Global.New"].Command as ShortcutSwitchCommand)?.RegisterCommand("MeasurementZone", m_cmdManager[kCmdNew]);
                (keyService.Shortcut["Global.Load"].Command as ShortcutSwitchCommand)?.RegisterCommand("MeasurementZone", m_cmdManager[kCmdLoad]);
                (keyService.Shortcut["Global.Save"].Command as ShortcutSwitchCommand)?.RegisterCommand("MeasurementZone", m_cmdManager[kCmdSave]);
            }
        }

        public const string kCmdNew = "Ctx.New";
        public const string kCmdLoad = "Ctx.Load";
        public const string kCmdSave = "Ctx.Save";
        public const string kCmdSaveAs = "Ctx.SaveAs";
        public string FilePath => m_dsManager.FilePath;
        public string StationID => m_dsManager.StationID;
        public bool IsDirty => IsEntityDirty();
        public override ICommand NewCommand => m_cmdManager[kCmdNew];
        public override ICommand OpenCommand => m_cmdManager[kCmdLoad];
        public ICommand SaveAsCommand => m_cmdManager[kCmdSaveAs];
        public ICommand SaveCommand => m_cmdManager[kCmdSave];

        /// <summary>
        /// The order matters. Readers must be in the selector before any load, and settings must be
        /// applied so the dataset manager has the station ID before NewImpl creates the starting
        /// client and order.
        /// </summary>
        protected override void InitializeContext() {
            base.InitializeContext();
            m_fileSelector.Initialize(IocExtensions.ResolveAllInstances<IExchangeFormatReader>(ContainerLocator.Container));
            OnSettingsChanged(SettingsManager);
            NewImpl();
        }

        /// <summary>
        /// The dataset manager's flag is included so that changes read into the dataset, but not
        /// held in the context entities, still count as unsaved.
        /// </summary>
        protected override bool IsEntityDirty() => Context.Client.IsNew || Context.Client.IsDirty || Context.Order.IsDirty || m_dsManager.IsDirty;

        /// <summary>
        /// Uses the current path; when it is empty, SaveImpl opens the save dialog, and cancelling
        /// it returns false.
        /// </summary>
        protected override bool OnNavigateSave(bool isShutdown) => SaveImpl(m_dsManager.FilePath);

        /// <summary>
        /// Discard does nothing here; client, order and dataset edits are not rolled back.
        /// </summary>
        protected override void OnNavigateDiscard(bool isShutdown) {
        }

        public override bool ConfirmNavigationRequest(string targetZoneID) => true;

        protected override void SubscribeEvents() {
            base.SubscribeEvents();
            // The order events run on the publisher thread; the handler only raises property
            // notifications.
            m_tokenOrderEvents = EventAggregator.GetEvent<ContextManagerOrderEvent>().Subscribe(OnOrderAction, ThreadOption.PublisherThread, true);
            // Settings changes and open-file requests are handled on the UI thread, because both
            // can touch the dialogs, the context or bound properties.
            m_tokenSettings = EventAggregator.GetEvent<SettingsChangedEvent>().Subscribe(OnSettingsChanged, ThreadOption.UIThread, true);
            m_tokenCommandLine = EventAggregator.GetEvent<OpenFileEvent>().Subscribe(OnOpenFileRequest, ThreadOption.UIThread, true);
        }

        protected override void UnubscribeEvents() {
            // Each token is unsubscribed from its own event and then cleared before the base class
            // unsubscribes its events.
            EventAggregator.GetEvent<ContextManagerOrderEvent>().Unsubscribe(m_tokenOrderEvents);
            EventAggregator.GetEvent<SettingsChangedEvent>().Unsubscribe(m_tokenSettings);
            EventAggregator.GetEvent<OpenFileEvent>().Unsubscribe(m_tokenCommandLine);
            m_tokenOrderEvents = null;
            m_tokenSettings = null;
            m_tokenCommandLine = null;
            base.UnubscribeEvents();
        }

        private void OnNewExecute() {
            if (!CommitChanges()) {
                return;
            }
            NewImpl();
        }

        /// <summary>
        /// Stops on a failed commit or a cancelled dialog, which returns a null descriptor;
        /// otherwise it loads the file with the reader the selector picked.
        /// </summary>
        private void OnLoadExecute() {
            if (!CommitChanges()) {
                return;
            }
            m_settings.Folder.EnsureDirectory();
            Tuple<IExchangeFormatReader, string> fileDescriptor =
                m_fileSelector.OpenFile(InteractionService, m_settings.Folder, m_defaultFileReader.Uri);
            if (fileDescriptor == null) {
                return;
            }
            LoadImpl(fileDescriptor.Item1, fileDescriptor.Item2);
        }

        private void OnSaveExecute() => SaveImpl(m_dsManager.FilePath);

        private void OnSaveAsExecute() => SaveImpl(null);

        private void NewImpl() {
            // The dataset is cleared before the new client and order are created and saved, so the
            // file being edited no longer holds the previous records. The dirty flag is cleared
            // last, so the fresh state reads as saved.
            m_dsManager.Clear();
            Context.NewClient();
            Context.SaveClient();
            Context.NewOrder();
            Context.SaveOrder();
            m_dsManager.ClearDirtyState();
            NotifyStateChanged();
        }

        /// <summary>
        /// A null or empty path means Save As. The suggested file name comes from the client's
        /// first name, last name and Id, each appended with '_' as separator, then the exchange
        /// extension is added. If nothing was appended, the untitled name is used instead. Returns
        /// false when the dialog is cancelled or the write fails.
        /// </summary>
        private bool SaveImpl(string filePath) {
            if (String.IsNullOrEmpty(filePath)) {
                // The builder is static and shared by all instances, so it must be cleared before
                // each use.
                kNameBuilder.Clear();
                kNameBuilder.AppendString(Context.Client.FirstName);
                kNameBuilder.AppendString(Context.Client.LastName, '_');
                kNameBuilder.AppendString(Context.Client.Id, '_');
                if (kNameBuilder.Length == 0) {
                    kNameBuilder.AppendString(Resources.Strings.ID_UNTITLED_FILE);
                }
                kNameBuilder.Append(WellKnownFileFilters.kExchangeFileExtension);
                m_settings.Folder.EnsureDirectory();
                filePath = InteractionService.SafeSaveFileDialog(kNameBuilder.ToString(), m_settings.Folder, m_writerFilter);
                if (String.IsNullOrEmpty(filePath)) {
                    return false;
                }
            }
            bool processed = true;
            try {
                InteractionService.SafeBeginWaitingCursor();
                // Pending client and order edits are saved before the change list is fetched, so
                // the file includes them.
                if (Context.Client.IsNew || Context.Client.IsDirty) {
                    Context.SaveClient();
                }
                if (Context.Order.IsDirty) {
                    Context.SaveOrder();
                }
                // The import-extension URI stored here is matched on load by ValidateImportFile
                // against the registered IExchangeImportExtension instances.
                ExchangeMetaData metaData = ExchangeMetaData.Create(null);
                metaData.SourceId = m_settings.StationID;
                metaData.ImportExtension = "fifext://import/2023/ralmelor";
                ExchangeContext exchangeContext = CreateExchangeContext(null);
                // Wrapping the client service in the proxy means client records loaded during the
                // write get the placeholder names and birthdate where theirs are empty.
                exchangeContext.ClientDAService = new ClientDAServiceProxy(exchangeContext.ClientDAService);
                // FileMode.Create replaces an existing file. FileShare.Read lets other readers
                // open it while it is being written.
                using (var stream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.Read)) {
                    IItemsProvider<ExchangeDataLocator> locator = exchangeContext.ExchangeDAService.GetChangesForClient(Context.UidClient, ExchangeOptions.None);
                    // The whole change list is fetched as one range, from index 0 with the
                    // provider's full count.
                    m_defaultFileWriter.Write(stream, locator.FetchRange(0, locator.FetchCount()), metaData, exchangeContext);
                }
                // The path and the cleared dirty flag are set only after the stream has closed
                // without error, so after a failure the old path stays and the dataset still reads
                // as dirty.
                m_dsManager.FilePath = filePath;
                m_dsManager.ClearDirtyState();
                NotifyStateChanged();
                InteractionService.SafeEndWaitingCursor();
                InteractionService.SafeShowPopup(RalmeLor.Module.DataFlow.Resources.Messages.ID_S_SAVED);
            } catch (System.Exception exc) {
                InteractionService.SafeEndWaitingCursor();
                InteractionService.SafeShowMessage(Renletec.Common.Resources.Messages.ID_E_SAVE_FAILED, MessageBoxButton.OK, MessageBoxImage.Error, exc);
                processed = false;
            }
            return processed;
        }

        private void LoadImpl(IExchangeFormatReader reader, string filePath) {
            // Validation opens the file separately and shows its own messages, so a rejected file
            // leaves the dataset untouched.
            if (!ValidateImportFile(reader, filePath, out IExchangeImportExtension importExtension)) {
                return;
            }
            ExchangeStatistics stats;
            try {
                InteractionService.SafeBeginWaitingCursor();
                // The file is opened with FileShare.None for the whole read. The dataset is
                // cleared only after the open succeeds, just before the reader fills it with the
                // extension's context, or the built-in one when there is none.
                using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.None)) {
                    m_dsManager.Clear();
                    stats = reader.Read(stream, CreateExchangeContext(importExtension));
                    m_dsManager.ClearDirtyState();
                }
                m_dsManager.FilePath = filePath;
                NotifyStateChanged();
                // The client and order are loaded into the context on this thread, before the
                // success popup, so no command runs on the context meanwhile and a failure is
                // reported by the catch below.
                if (stats.LastClient.HasValue) {
                    Context.LoadClient(stats.LastClient.Value);
                    if (stats.LastOrder.HasValue) {
                        Context.LoadOrder(stats.LastOrder.Value);
                    } else if (!String.Equals(reader.Uri, m_defaultFileReader.Uri, StringComparison.Ordinal) && stats.ProcessedOrders == 0) {
                        Context.NewOrder();
                        Context.SaveOrder();
                    }
                }
                InteractionService.SafeEndWaitingCursor();
                InteractionService.SafeShowPopup(RalmeLor.Module.DataFlow.Resources.Messages.ID_S_LOADED);
            } catch (System.Exception exc) {
                InteractionService.SafeEndWaitingCursor();
                InteractionService.SafeShowMessage(Resources.Messages.ID_E_LOAD, MessageBoxButton.OK, MessageBoxImage.Error, exc);
            }
        }

        /// <summary>
        /// Reads only the archive info to decide whether the file can be loaded, and returns true
        /// only for exactly one client: 0 clients shows the empty-file message and 2 shows the
        /// multi-record message. Every failure shows a message and returns false. The import
        /// extension is non-null only when the metadata named one and a registered extension
        /// matched it.
        /// </summary>
        private bool ValidateImportFile(IExchangeFormatReader reader, string filePath, out IExchangeImportExtension importExtension) {
            importExtension = null;
            try {
                bool validated = false;
                using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.None)) {
                    ExchangeArchiveInfo information = reader.ReadArchiveInfo(stream);
                    // No import extension in the metadata means the built-in context from
                    // CreateExchangeContext is used.
                    if (!String.IsNullOrEmpty(information.Metadata.ImportExtension)) {
                        importExtension = IocExtensions.ResolveAllInstances<IExchangeImportExtension>(ContainerLocator.Container)
                            .FirstOrDefault(e => e.Uri == information.Metadata.ImportExtension);
                        if (importExtension == null) {
                            // An import-extension URI with no registered match is treated as an
                            // invalid format, and the matching catch below reports it.
                            throw new FileFormatException();
                        }
                    }
                    if (information.Statistics.TotalClients == 0) {
                        InteractionService.SafeShowMessage(RalmeLor.Module.DataFlow.Resources.Messages.ID_E_EMPTYFILE, MessageBoxButton.OK, MessageBoxImage.Error);
                    } else if (information.Statistics.TotalClients != 1) {
                        InteractionService.SafeShowMessage(RalmeLor.Module.DataFlow.Resources.Messages.ID_E_MULTIRECORD_FILE, MessageBoxButton.OK, MessageBoxImage.Error);
                    } else {
                        validated = true;
                    }
                }
                return validated;
            } catch (FileNotFoundException) {
                InteractionService.SafeShowMessage(String.Format(RalmeLor.Module.DataFlow.Resources.Messages.ID_E_FILENOTFOUND, filePath),
                    MessageBoxButton.OK, MessageBoxImage.Error);
            } catch (DirectoryNotFoundException) {
                InteractionService.SafeShowMessage(String.Format(RalmeLor.Module.DataFlow.Resources.Messages.ID_E_FILENOTFOUND, filePath),
                    MessageBoxButton.OK, MessageBoxImage.Error);
            } catch (FileFormatException) {
                InteractionService.SafeShowMessage(RalmeLor.Module.DataFlow.Resources.Messages.ID_E_INVALID_FILE_FORMAT, MessageBoxButton.OK, MessageBoxImage.Error);
            } catch (System.Exception exc) {
                InteractionService.SafeShowMessage(Resources.Messages.ID_E_LOAD, MessageBoxButton.OK, MessageBoxImage.Error, exc);
            }
            return false;
        }

        /// <summary>
        /// An import extension builds its own context; otherwise the context manager's data-access
        /// services are used, and the exchange and search services are taken from the container by
        /// TryResolve. Either way, conflicting clients and orders are overwritten, the application
        /// temp folder and no options are set, and the target DB ID is the station ID.
        /// </summary>
        private ExchangeContext CreateExchangeContext(IExchangeImportExtension importExtension) {
            ExchangeContext context;
            if (importExtension != null) {
                context = importExtension.CreateContext();
            } else {
                context = new ExchangeContext {
                    ClientDAService = Context.ClientDAService,
                    OrderDAService = Context.OrderDAService,
                    AttachmentDAService = Context.AttachmentDAService,
                    ProductionDAService = Context.ProductionDAService,
                    MeasurementDAService = Context.MeasurementDAService,
                    ExchangeDAService = IocExtensions.TryResolve<IExchangeDAService3>(ContainerLocator.Container),
                    SearchService = IocExtensions.TryResolve<ISearchService2>(ContainerLocator.Container)
                };
            }
            context.ConflictResolution = new ExchangeConflictActions {
                ClientAction = ConflictResolutionAction.Overwrite,
                OrderAction = ConflictResolutionAction.Overwrite
            };
            context.TempFolder = AppService.TempFolder;
            context.Options = ExchangeOptions.None;
            context.TargetDBID = m_settings.StationID;
            return context;
        }

        private void NotifyStateChanged() {
            NotifyPropertyChanged(nameof(FilePath));
            NotifyPropertyChanged(nameof(IsDirty));
        }

        private void OnOrderAction(ContextManagerEventArgs e) => NotifyStateChanged();

        /// <summary>
        /// Invalid loaded settings are replaced with defaults before the station ID is pushed to
        /// the dataset manager and announced to bindings.
        /// </summary>
        private void OnSettingsChanged(ISettingsManager manager) {
            m_settings.Load(manager);
            m_settings.SetDefaultIfInvalid();
            m_dsManager.StationID = m_settings.StationID;
            NotifyPropertyChanged(nameof(StationID));
        }

        /// <summary>
        /// Only file names the default reader can handle are accepted, and a failed commit drops
        /// the request. The load is posted to the synchronization context, so it runs after this
        /// handler returns, with the path passed as the state object.
        /// </summary>
        private void OnOpenFileRequest(OpenFileEventArgs e) {
            if (!m_defaultFileReader.CanHandleFileName(e.FilePath)) {
                return;
            }
            if (!CommitChanges()) {
                return;
            }
            SyncContext.Post((path) => LoadImpl(m_defaultFileReader, (string) path), e.FilePath);
        }

        /// <summary>
        /// Leaving the "ModellerZone" zone, compared ignoring case, saves a dirty order; leaving
        /// any other zone saves nothing.
        /// </summary>
        public void OnNavigatingFromZone(string zoneID) {
            if ("ModellerZone".Equals(zoneID, System.StringComparison.OrdinalIgnoreCase) && Context.Order.IsDirty) {
                Context.SaveOrder();
            }
        }

        public void OnNavigatedToZone(string zoneID) {
        }

        private readonly DelegateCommandManager m_cmdManager;
        private readonly DataFlowSettings m_settings;
        private readonly ExchangeFileReaderSelector m_fileSelector;
        private readonly Tuple<string, string> m_writerFilter;
        private readonly IExchangeFormatReader m_defaultFileReader;
        private readonly IExchangeFormatWriter m_defaultFileWriter;
        private readonly IDatasetManager m_dsManager;
        private SubscriptionToken m_tokenOrderEvents;
        private SubscriptionToken m_tokenSettings;
        private SubscriptionToken m_tokenCommandLine;

        /// <summary>
        /// Static, so every instance shares one builder; only SaveImpl uses it, and it clears it
        /// first.
        /// </summary>
        private static readonly StringBuilder kNameBuilder = new StringBuilder();
    }
}
