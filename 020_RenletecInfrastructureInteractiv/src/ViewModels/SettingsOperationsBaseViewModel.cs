using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;

using Prism.Commands;

using Renletec.Common.Utility;
using Renletec.Common.Prism.Services;
using Renletec.Common.Prism.Interactivity;
using Renletec.Infrastructure.Interactivity.Resources;

namespace Renletec.Infrastructure.Interactivity.ViewModels
{
    /// <summary>
    /// A base interactivity ViewModel class used by all settings operation-related Views, each of which is supposed to
    /// represent one or more settings file.
    /// </summary>
    public abstract class SettingsOperationsBaseViewModel : IConfirmZoneNavigationRequest, IZoneNavigationAware
    {
        private readonly DelegateCommand m_cmdSave = null;
        private readonly DelegateCommand m_cmdUndo = null;
        private readonly DelegateCommand m_cmdImport = null;
        private readonly DelegateCommand m_cmdExport = null;

        private readonly Common.Prism.Interactivity.DialogRequest m_reqConfigrmNavigation = new Common.Prism.Interactivity.DialogRequest();

        System.Threading.SynchronizationContext m_syncCtx = System.Threading.SynchronizationContext.Current;

        /// <summary>
        /// Hooks shutdown so unsaved settings can be confirmed before the application closes.
        /// </summary>
        public SettingsOperationsBaseViewModel(ISettingsManager manager, IInteractivityService interactionService, IApplicationService appService)
        {
            SettingsManager = manager;
            InteractivityService = interactionService;
            AppService = appService;
            if (null != AppService) {
                AppService.ShutdownRequest += OnAppShutdownRequest;
            }

            m_cmdSave = new DelegateCommand(OnSaveExecute);
            m_cmdUndo = new DelegateCommand(OnUndoExecute);
            m_cmdImport = new DelegateCommand(OnImportExecute, OnCanExecuteStub);
            m_cmdExport = new DelegateCommand(OnExportExecute, OnCanExecuteStub);
        }

        public ISettingsManager SettingsManager { get; private set; }
        public IInteractivityService InteractivityService { get; private set; }
        public IApplicationService AppService { get; private set; }

        public System.Windows.Input.ICommand SaveCommand => m_cmdSave;
        public System.Windows.Input.ICommand UndoCommand => m_cmdUndo;
        public System.Windows.Input.ICommand ImportCommand => m_cmdImport;
        public System.Windows.Input.ICommand ExportCommand => m_cmdExport;

        /// <summary>
        /// Interaction request object for setup switching.
        /// </summary>
        public DialogRequest ConfirmNavigateRequest => m_reqConfigrmNavigation;

        /// <summary>
        /// Confirmation handler for when settings are changed - optional but normally implemented. Default implementation
        /// simply commits changes if required when trying to navigate away.
        /// </summary>
        public bool ConfirmNavigationRequest(string targetZoneID) {
            return CommitChanges();
        }

        /// <summary>
        /// Provides possible override for save operation - optional.
        /// </summary>
        protected virtual async Task SaveImpl()
        {
            try {
                InteractivityService.SafeBeginWaitingCursor();
                // Runs on the current synchronization context, not a pool thread, so Save executes
                // on the UI thread while the cursor shows waiting.
                await Task.Factory.StartNew(() => {
                    return this.SettingsManager.Save();
                }, System.Threading.CancellationToken.None, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());

                InteractivityService.SafeEndWaitingCursor();
                // The success popup is skipped during shutdown.
                if (null != AppService &&
                    !AppService.IsShuttingDown) {
                    InteractivityService.SafeShowPopup(Messages.ID_S_SAVE_SETTINGS);
                }
            }
            catch (Exception) {
                InteractivityService.SafeEndWaitingCursor();
                InteractivityService.SafeShowMessage(Messages.ID_E_SAVE_SETTINGS, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Provides possible override for load operation - optional.
        /// </summary>
        protected virtual async Task LoadImpl()
        {
            InteractivityService.SafeBeginWaitingCursor();
            try
            {
                // Load runs on a pool thread; the cursor is restored even when loading throws.
                await Task.Run(() => {
                    this.SettingsManager.Load();
                });
            }
            finally
            {
                InteractivityService.SafeEndWaitingCursor();
            }
        }

        /// <summary>
        /// A default implementation for application shutdown request, e.g. original user
        /// Will try to prompt for navigation confirmation and concelling close.
        /// </summary>
        protected virtual void OnAppShutdownRequest(object sender, CancelEventArgs e) {
            // A cancel already set by another handler is kept.
            if (!e.Cancel) {
                e.Cancel = !CommitChanges();
            }
        }

        /// <summary>
        /// Returns false only when the user cancels; Save saves and waits for the save to finish, any
        /// other choice discards and continues.
        /// </summary>
        protected virtual bool CommitChanges() {
            if (!SettingsManager.IsDirty)
                return true;

            var result = ConfirmNavigateRequest.ShowDialog(new ConfirmNavigationViewModel());
            if (result == (int)Resources.DialogResult.Cancel) {
                return false;
            }
            if (result == (int)Resources.DialogResult.Save) {
                var frame = new System.Windows.Threading.DispatcherFrame();
                this.SaveImpl().ContinueWith(t => frame.Continue = false, TaskScheduler.Default);
                System.Windows.Threading.Dispatcher.PushFrame(frame);
            }

            return true;
        }

        private async void OnSaveExecute()
        {
            await SaveImpl();
        }

        private async void OnUndoExecute()
        {
            try
            {
                // Load failures are swallowed here so an async void handler never rethrows.
                await LoadImpl();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Import and export are always disabled by this base.
        /// </summary>
        private bool OnCanExecuteStub() { return false; }

        protected virtual void OnImportExecute() { }
        protected virtual void OnExportExecute() { }

        // This method need to be implemented in derived class when changed to another view is required.(esp. after import/export).
        public abstract void OnNavigatingFromZone(string zoneID);
        public abstract void OnNavigatedToZone(string zoneID);
    }
}
