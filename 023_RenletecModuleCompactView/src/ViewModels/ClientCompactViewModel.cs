/*
 * Shows the current client of the shared ContextManager in compact form: it exposes the client,
 * loads its photo through an asynchronous ObjectDataProvider, and offers commands to create, open,
 * refresh or email the client. Client events from the event aggregator are handled on the UI
 * thread. While the view model is active, they re-attach the observer to the current client,
 * notify Client, refresh the photo and re-query the commands. While it is inactive, they only set
 * m_pendingChanges, so ActivateViewModel can replay them once. An ObjectObserver ties changes on
 * the attached client to these notifications.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows.Input;
using System.Linq.Expressions;
using Prism.Commands;
using Prism.Events;
using Renletec.Services;
using Renletec.DAL;
using Renletec.DAL.Models;
using Renletec.Common;
using Renletec.Common.Utility;
using Renletec.Common.Utility.Mapi;
using Renletec.Common.Prism.Services;
using Renletec.Infrastructure;
using Renletec.Infrastructure.Interactivity.Accessibility;

namespace Renletec.Module.CompactView.ViewModels
{
    public class ClientCompactViewModel
        : ContextViewModel
    {
        //
        // constructors
        //

        public ClientCompactViewModel(IEntityEditor cleintEditor, ContextManager context,
                                      IEventAggregator eventAggregator, IKeyBindingService keyService,
                                      IInteractivityService interactivityService)
            : base(context, eventAggregator, interactivityService)
        {
            // Created before the registrations below; it watches nothing until ActivateViewModel
            // or TriggerClientEvents attaches it to the current Client.
            m_updater = new ObjectObserver();

            ClientEditor = cleintEditor;

            m_cmdNewClient = new DelegateCommand(OnNewClientExecute, OnNewClientCanExecute);
            m_cmdOpenClient = new DelegateCommand(OnOpenClientExecute, OnOpenClientCanExecute);
            m_cmdRefresh = new DelegateCommand(OnRefreshExecute, OnRefreshCanExecute);
            m_cmdSendEmail = new DelegateCommand(OnSendEmailExecute, OnSendEmailCanExecute);

            m_photoProvider = new ObjectDataProvider();

            // The provider calls LoadPhoto on this instance. IsAsynchronous makes that call run
            // off the UI thread, and with IsInitialLoadEnabled false nothing loads until
            // RefreshPhoto asks for it.
            m_photoProvider.ObjectInstance = this;
            m_photoProvider.IsAsynchronous = true;
            m_photoProvider.IsInitialLoadEnabled = false;

            // Changes to FirstName, LastName, Title or Salutation on the attached client raise a
            // change notification for the Client property as a whole.
            m_updater.Register(str => FilterClientNameProperties(str), () => NotifyPropertyChanged(kClientArgs));
            m_updater.Register("Photo", () => RefreshPhoto());
            m_updater.Register(() => m_cmdRefresh.RaiseCanExecuteChanged(), true);

            // bind shortcuts commands if key service is specified
            ShortcutKeyBinding binding;

            // A shortcut is redirected to NewClientCommand only when it is registered under
            // "QuickAction.Client" and its command is a ShortcutZoneAwareCommand; a missing
            // service, a missing key or another command type leaves shortcuts as they are.
            if(keyService != null && keyService.Shortcut.TryGetValue("QuickAction.Client", out binding))
            {
                ShortcutZoneAwareCommand target = binding.Command as ShortcutZoneAwareCommand;

                target?.SetTargetCommand(NewClientCommand);
            }
        }

        //
        // properties
        //

        public ClientEntity Client { get { return Context.Client; } }
        public ObjectDataProvider PhotoProvider { get { return m_photoProvider; } }

        //
        // commands
        //

        public ICommand NewClientCommand { get { return m_cmdNewClient; } }
        public ICommand OpenClientCommand { get { return m_cmdOpenClient; } }
        public ICommand RefreshCommand { get { return m_cmdRefresh; } }
        public ICommand SendEmailCommand { get { return m_cmdSendEmail; } }

        //
        // properties
        //

        public IEntityEditor ClientEditor { get; private set; }

        //
        // helpers
        //

        public Stream LoadPhoto()
        {
            // Called by PhotoProvider by its method name, possibly on a worker thread; while the
            // view model is inactive it yields null, so no photo is loaded.
            if(!IsActive)
                return null;
            
            // The photo comes from the context's load call and not from Client, and a null result
            // from that call also yields no photo.
            ClientEntity client = Context.LoadClientPhoto();

            if(client == null)
                return null;

            return client.Photo;
        }

        //
        // implementation
        //

        protected override void SubscribeEvents()
        {
            // Prism keeps a strong reference to the subscriber here, so the token must be released
            // in UnubscribeEvents or this view model stays subscribed.
            m_tockenClientEvents = EventAggregator.GetEvent<ContextManagerClientEvent>().Subscribe(OnClientAction,
                                                                                                   ThreadOption.UIThread,
                                                                                                   true, OnFilterClientAction);

            base.SubscribeEvents();
        }
        protected override void UnubscribeEvents()
        {
            EventAggregator.GetEvent<ContextManagerClientEvent>().Unsubscribe(m_tockenClientEvents);
            m_tockenClientEvents = null;

            base.UnubscribeEvents();
        }
        protected override void ActivateViewModel()
        {
            base.ActivateViewModel();

            // Events that arrived while inactive are replayed in full. Otherwise only the observer
            // and the photo need restoring, since DeactivateViewModel detached and refreshed them.
            if(m_pendingChanges == true)
            {
                m_pendingChanges = false;
                TriggerClientEvents();
            }
            else
            {
                m_updater.Attach(Client);
                RefreshPhoto();
            }
        }
        protected override void DeactivateViewModel()
        {
            // Detaching stops change tracking on the client while inactive; context events that
            // arrive in that time are recorded through m_pendingChanges instead.
            m_pendingChanges = false;

            m_updater.Detach();
            RefreshPhoto();

            base.DeactivateViewModel();
        }
        protected override void InitializeContext()
        {
            base.InitializeContext();

            // This string ties PhotoProvider to LoadPhoto only while the context is initialized,
            // and ShutdownContext clears it again; renaming LoadPhoto breaks the link.
            m_photoProvider.MethodName = "LoadPhoto";
        }
        protected override void ShutdownContext()
        {
            m_photoProvider.MethodName = null;

            base.ShutdownContext();
        }
        /// <summary>
        /// Every client event reaches this handler, because OnFilterClientAction accepts all of
        /// them. While inactive only a flag is set, so three events arriving in that time lead to a
        /// single TriggerClientEvents call on activation.
        /// </summary>
        private void OnClientAction(ContextManagerEventArgs e)
        {
            if(IsActive)
                TriggerClientEvents();
            else
                m_pendingChanges = true;
        }
        private bool OnFilterClientAction(ContextManagerEventArgs e)
        {
            return true;
        }
        protected void TriggerClientEvents()
        {
            // Detaching before attaching makes the observer follow the client the context holds
            // now instead of the previous one.
            m_updater.Detach();
            m_updater.Attach(Client);

            NotifyPropertyChanged(kClientArgs);
            RefreshPhoto();

            // Open, refresh and send-email depend on the current client, so they are re-queried;
            // NewClientCommand is not re-queried here.
            m_cmdOpenClient.RaiseCanExecuteChanged();
            m_cmdRefresh.RaiseCanExecuteChanged();
            m_cmdSendEmail.RaiseCanExecuteChanged();
        }
        protected void RefreshPhoto()
        {
            m_photoProvider.Refresh();
        }
        /// <summary>
        /// Matching is ordinal and case-sensitive: "LastName" matches, while "lastName" or
        /// "Lastname" does not.
        /// </summary>
        private static bool FilterClientNameProperties(string propertyName)
        {
            return string.Equals("FirstName", propertyName, StringComparison.Ordinal)
                || string.Equals("LastName", propertyName, StringComparison.Ordinal)
                || string.Equals("Title", propertyName, StringComparison.Ordinal)
                || string.Equals("Salutation", propertyName, StringComparison.Ordinal);
        }

        //
        // command handlings
        //

        private void OnOpenClientExecute()
        {
            ClientEditor.OpenCommand.Execute(null);
        }
        private void OnNewClientExecute()
        {
            ClientEditor.NewCommand.Execute(null);
        }

        private bool OnOpenClientCanExecute()
        {
            // Open needs a selected client, meaning a non-empty UidClient, plus an editor whose
            // open command exists and can execute.
            return Guid.Empty != Context.UidClient
                   && ClientEditor != null && ClientEditor.OpenCommand != null && ClientEditor.OpenCommand.CanExecute(null);
        }
        private bool OnNewClientCanExecute()
        {
            return ClientEditor != null && ClientEditor.NewCommand != null && ClientEditor.NewCommand.CanExecute(null);
        }

        private bool OnRefreshCanExecute()
        {
            // Refresh is enabled only for a selected client while Client.IsDirty is false; the
            // observer registration in the constructor re-queries this as the client changes.
            return Guid.Empty != Context.UidClient && !Client.IsDirty;
        }
        private void OnRefreshExecute()
        {
            Context.RefreshContext();
        }

        private bool OnSendEmailCanExecute()
        {
            // Whitespace-only addresses count as empty, so the command is disabled for "  " as
            // well as for null or "".
            return !string.IsNullOrWhiteSpace(Client.Email);
        }
        private void OnSendEmailExecute()
        {
            try
            {
                // Any exception from building or showing the mail message is caught and dropped
                // without notice.
                MailMessage message = new MailMessage();

                message.AddRecepients(Client.Email);
                message.Show();
            }
            catch(Exception)
            {
                // do nothing!
            }
        }

        //
        // data
        //

        private SubscriptionToken m_tockenClientEvents;

        private readonly DelegateCommand m_cmdNewClient;
        private readonly DelegateCommand m_cmdOpenClient;
        private readonly DelegateCommand m_cmdRefresh;
        private readonly DelegateCommand m_cmdSendEmail;
        private readonly ObjectObserver m_updater;
        private readonly ObjectDataProvider m_photoProvider;

        /// <summary>
        /// Set by OnClientAction only while inactive, and cleared on both activation and
        /// deactivation.
        /// </summary>
        private bool m_pendingChanges = false;

        /// <summary>
        /// Built once from the Client expression and reused for every Client change notification.
        /// </summary>
        private static readonly PropertyChangedEventArgs kClientArgs = PropertyExtensions.CreateEventArgs<ClientCompactViewModel>(m => m.Client);
    }
}
