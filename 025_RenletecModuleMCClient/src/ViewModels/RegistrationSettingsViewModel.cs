/*
 * Holds the MillCenter registration settings page: the user can load registration info from a
 * file, clear it after confirmation, or open a mail message to the MillCenter export address.
 * Registration info lives in an MCClientSettings instance, which Load fills from the settings
 * manager and Save writes back; Save returns false. Every command handler that changes the
 * registration info then calls UpdateCommands, so Clear and Contact stay enabled only while that
 * info exists. Changes reported by the observer on Settings mark the settings manager dirty, but
 * only while this page is active.
 */
using Renletec.Common.Params;
using Renletec.Common.Prism;
using Renletec.Common.Prism.Commands;
using Renletec.Common.Prism.Interactivity;
using Renletec.Common.Prism.Services;
using Renletec.Common.Utility;
using Renletec.Common.Utility.Mapi;
using Renletec.DAL;
using Renletec.DAL.Models;
using Renletec.Infrastructure;
using Renletec.Infrastructure.Extensions;
using Renletec.Infrastructure.Interactivity;
using Renletec.MC.Common;
using Renletec.Module.MC.Client.Resources;
using Prism.Commands;
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace Renletec.Module.MC.Client.ViewModels
{
    /// <summary>
    /// Defines the settings view-model for MillCenter registration definition.
    /// </summary>
    public class RegistrationSettingsViewModel : SettingsViewModel
    {
        #region Fields

        private readonly DelegateCommand m_cmdLoad;
        private readonly DelegateCommand m_cmdClear;
        private readonly DelegateCommand m_cmdContact;

        /// <summary>
        /// Captured when the instance is created; UpdateCommands raises every CanExecuteChanged
        /// notification through this context rather than the calling thread's.
        /// </summary>
        private SynchronizationContext m_syncCtx = SynchronizationContext.Current;
        private readonly ObjectObserver m_updater;

        #endregion

        #region Constructors

        /// <summary>
        /// Initialize a new instance of <see cref="RegistrationSettingsViewModel"/> class.
        /// </summary>
        /// <param name="manager">Settings manager object.</param>
        /// <param name="interactivityService">Service that implements default interactivity workflow.</param>
        /// <exception cref="ArgumentNullException"><paramref name="manager"/> is <see langword="null"/>.</exception>
        public RegistrationSettingsViewModel(ISettingsManager manager, IInteractivityService interactivityService, WorkflowManager workflowManager)
            : base(manager, interactivityService)
        {
            WorkflowManager = workflowManager;

            m_cmdLoad = new DelegateCommand(OnLoadRegInfoExecute, OnLoadRegInfoCanExecute);
            m_cmdClear = new DelegateCommand(OnClearRegInfoExecute, OnClearRegInfoCanExecute);
            m_cmdContact = new DelegateCommand(OnContactExecute, OnContactCanExecute);

            // This update relaying avoids silly settings update commits like having same real information, but different file where loaded from.
            m_updater = new ObjectObserver(Settings);
            m_updater.Register(OnSettingsChanged);
        }

        #endregion

        #region Properties

        public WorkflowManager WorkflowManager { get; private set; }

        /// <summary>
        /// Gets the settings.
        /// </summary>
        public MCClientSettings Settings { get; } = InstanceOf<MCClientSettings>.Create();

        /// <summary>
        /// Gets a command to load a registration request.
        /// </summary>
        public ICommand LoadCommand => m_cmdLoad;

        /// <summary>
        /// Gets a command to clear a registration request.
        /// </summary>
        public ICommand ClearCommand => m_cmdClear;

        /// <summary>
        /// Gets a command to contact provider support for registration request.
        /// </summary>
        public ICommand ContactCommand => m_cmdContact;

        #endregion

        #region Command methods

        private bool OnLoadRegInfoCanExecute()
        {
            return true; // Can change it at any time.
        }

        private void OnLoadRegInfoExecute()
        {
            // A null or empty name means the dialog was cancelled, so the current registration
            // info stays untouched and the commands are not refreshed.
            string openedFileName = InteractivityService.SafeOpenFileDialog(SettingsManager.GetFolder(AppFolder.ImportData), WellKnownFileFilters.kMcRegInfoFilter);
            if (string.IsNullOrEmpty(openedFileName))
                return;

            try
            {
                // Validation and creation both read this one stream; a file that fails validation
                // throws before the assignment, so RegistrationInfo keeps its previous value.
                using (FileStream stream = new FileStream(openedFileName, FileMode.Open, FileAccess.Read))
                {
                    if (!MillCenterRegistration.IsValidRegistration(stream))
                        throw new FileFormatException();

                    Settings.RegistrationInfo = MillCenterRegistration.Create(stream);
                }

                // Notifies about changes on settings.
                SettingsManager.SetDirty();
            }
            catch (FileFormatException ffe)
            {
                // Only a format failure gets this specific message; any other exception, such as
                // an unreadable file or a failing Create, reaches the general handler below, which
                // passes the exception along with the message.
                InteractivityService.SafeShowMessage(Messages.ID_E_INVALID_REG_FILE, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception error)
            {
                InteractivityService.SafeShowMessage(Messages.ID_E_REG_LOAD, MessageBoxButton.OK, MessageBoxImage.Error, error);
            }

            // Runs after success and after either failure, so Clear and Contact match whether
            // registration info now exists.
            UpdateCommands();
        }

        private bool OnClearRegInfoCanExecute()
        {
            return Settings.RegistrationInfo != null;
        }

        private void OnClearRegInfoExecute()
        {
            MessageBoxResult response = InteractivityService.SafeShowMessage(Messages.ID_MSG_REG_CONFIRM_CLEAR, MessageBoxButton.YesNo, MessageBoxImage.Warning,
                                                                             MessageBoxResult.No);
            // The dialog defaults to No, and any answer other than Yes leaves the registration
            // info as it is.
            if (response != MessageBoxResult.Yes)
                return;

            Settings.RegistrationInfo = null;
            UpdateCommands();
        }

        private bool OnContactCanExecute()
        {
            // Contact needs registration info and a MillCenter export address that is not blank; a
            // null, empty or whitespace-only address disables the command.
            return    Settings.RegistrationInfo != null
                   && !string.IsNullOrWhiteSpace(Settings.RegistrationInfo.MillCenter.ExportEmail);
        }

        private void OnContactExecute()
        {
            try
            {
                // The subject is built from the subscriber's Id; only MapiException is caught
                // below, so any other error from building or showing the message propagates to the
                // caller.
                MailMessage message = new MailMessage
                {
                    Subject = string.Format(Formats.ID_FMT_MC_CONTACT_SUBJECT, Settings.RegistrationInfo.Subscriber.Id)
                };
                message.Recipients.Add(new Recipient(Settings.RegistrationInfo.MillCenter.ExportEmail));

                message.Show();
            }
            catch (MapiException)
            {
                // Do nothing. There is a no relay of errors to maintain  this operation available.
            }
        }

        /// <summary>
        /// Refreshes all three commands together, because loading or clearing the registration info
        /// changes the can-execute result of Clear and Contact.
        /// </summary>
        private void UpdateCommands()
        {
            m_cmdClear.RaiseCanExecuteChangedAsync(m_syncCtx);
            m_cmdLoad.RaiseCanExecuteChangedAsync(m_syncCtx);
            m_cmdContact.RaiseCanExecuteChangedAsync(m_syncCtx);
        }

        private void OnSettingsChanged()
        {
            // Observed changes are ignored when the page is inactive or when no settings manager
            // is set.
            if (IsActive && SettingsManager != null)
                SettingsManager.SetDirty();
        }

        #endregion

        #region SettingsViewModel overrides

        /// <inheritdoc />
        public override void Load(ISettingsManager manager)
        {
            // Replaces the settings with the stored values, then refreshes the commands, because
            // the loaded registration info may differ from what was shown before.
            Settings.Load(manager);
            UpdateCommands();
        }

        /// <inheritdoc />
        public override bool Save(ISettingsManager manager)
        {
            Settings.Save(manager);
            return false; // No restart required.
        }
        #endregion
    }
}
