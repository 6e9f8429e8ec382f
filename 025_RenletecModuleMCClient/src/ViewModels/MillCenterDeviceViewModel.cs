namespace Renletec.Module.MC.Client.ViewModels
{
    using Renletec.Common;
    using Renletec.Common.Prism.Services;
    using Renletec.Common.Utility;
    using Renletec.Common.Utility.Mapi;
    using Renletec.DAL;
    using Renletec.DAL.Models;
    using Prism.Commands;
    using Prism.Events;
    using Rig.Interop.Com;
    using System;
    using System.ComponentModel;
    using System.Windows.Input;

    /// <summary>
    /// MillCenter client device representation.
    /// </summary>
    public class MillCenterDeviceViewModel : ObservableViewModel
    {
        private static readonly PropertyChangedEventArgs kStateArgs =
            PropertyExtensions.CreateEventArgs<MillCenterDeviceViewModel>(m => m.State);

        private readonly DelegateCommand m_cmdContact;
        private readonly ISettingsManager m_settingsManager;
        private readonly MCClientSettings m_settings = InstanceOf<MCClientSettings>.Create();
        private SubscriptionToken m_tokenSettings;

		/// <summary>
		/// Configurations entry point.
		/// </summary>
		/// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="settingsManager">The settings manager.</param>
		/// <param name="operationsViewModel">MillCenter operations view model.</param>
        public MillCenterDeviceViewModel(IEventAggregator eventAggregator, ISettingsManager settingsManager, MillCenterOperationsViewModel operationsViewModel)
			: base (eventAggregator)
		{
			m_cmdContact = new DelegateCommand(this.OnContactExecute, this.OnContactCanExecute);

            m_settingsManager = settingsManager;
			this.State = DeviceState.NotAvailable;
			this.Operations = operationsViewModel;
		}

        /// <summary>
        /// Gets the device state.
        /// </summary>
        public DeviceState State { get; private set; }

		/// <summary>
		/// Gets the settings.
		/// </summary>
		public MCClientSettings Settings { get { return m_settings; } }

		/// <summary>
		/// Gets the operations.
		/// </summary>
		public MillCenterOperationsViewModel Operations { get; private set; }

		/// <summary>
		/// Gets the contact command.
		/// </summary>
		public ICommand ContactCommand { get { return m_cmdContact; } }

		/// <summary>
		/// Determines whether this instance [can contact].
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if this instance [can contact]; otherwise, <c>false</c>.
		/// </returns>
		bool OnContactCanExecute()
		{
			// Contacting needs a registration with a non-blank mill center e-mail address.
			return m_settings.RegistrationInfo != null
                && !String.IsNullOrWhiteSpace(m_settings.RegistrationInfo.MillCenter.ExportEmail);
		}

		/// <summary>
		/// Called when [process contact].
		/// </summary>
		void OnContactExecute()
		{
			try
			{
				MailMessage mail = new MailMessage
					{
						Subject = String.Format(Resources.Formats.ID_FMT_MC_CONTACT_SUBJECT, m_settings.RegistrationInfo.Subscriber.Id)
					};
                mail.Recipients.Add(new Recipient(m_settings.RegistrationInfo.MillCenter.ExportEmail));
                mail.Show();
			}
			catch (MapiException)
			{
			}
		}

		#region Event handlers
        /// <summary>
        /// Subscribes to related events.
        /// </summary>
        protected override void SubscribeEvents()
        {
            base.SubscribeEvents();
            // Handled on the publisher's thread with a strong reference, so the token must be
            // released in UnubscribeEvents.
            m_tokenSettings = this.EventAggregator.GetEvent<SettingsChangedEvent>().Subscribe(OnSettingsChanged, ThreadOption.PublisherThread, true);
            // Loads the current settings right away instead of waiting for the first change event.
            OnSettingsChanged(m_settingsManager);
        }

        /// <summary>
        /// Unsubscribes from subscribed events.
        /// </summary>
        protected override void UnubscribeEvents()
        {
            this.EventAggregator.GetEvent<SettingsChangedEvent>().Unsubscribe(m_tokenSettings);
            m_tokenSettings = null;
            base.UnubscribeEvents();
        }

        /// <summary>
        /// The state depends only on whether a registration is loaded; the contact command is
        /// refreshed as it depends on the same data.
        /// </summary>
        private void OnSettingsChanged(ISettingsManager manager)
        {
            m_settings.Load(manager);
            if (m_settings.RegistrationInfo == null)
            {
                this.State = DeviceState.NotAvailable;
            }
            else
            {
                this.State = DeviceState.Ready;
            }
            this.NotifyPropertyChanged(kStateArgs);
            m_cmdContact.RaiseCanExecuteChanged();
        }
		#endregion
    }
}
