/*
 * Base for the installer's page view models. Each one holds the shared RootViewModel and forwards
 * that model's IsBusy and IsCanceled changes to overridable hooks. Its Refresh runs page-specific
 * UI work on the application dispatcher. Derived pages override UIRefresh, OnBusyChanged and
 * OnCanceledChanged instead of subscribing to the root model themselves.
 */
using System.Windows.Input;
using Renletec.Common.Utility;

namespace Renletec.BA.Common.ViewModels
{
	public class StateViewModel : ObservableObject
	{
		#region Members

		protected object SyncRoot { get; } = new object();

		private readonly RootViewModel m_rootModel;

		#endregion

		#region Constructor

		protected StateViewModel(RootViewModel rootModel)
		{
			m_rootModel = rootModel;

			// PropertyChangedEventManager holds these handlers weakly and filters by property
			// name. Only IsBusy and IsCanceled changes reach this object, and the subscription
			// does not keep it alive.
			System.ComponentModel.PropertyChangedEventManager.AddHandler(m_rootModel, InternalBusyChanged,
				PropertyExtensions.GetPropertyName<RootViewModel>(m => m.IsBusy));
			System.ComponentModel.PropertyChangedEventManager.AddHandler(m_rootModel, InternalCanceledChanged,
				PropertyExtensions.GetPropertyName<RootViewModel>(m => m.IsCanceled));
		}

		#endregion

		#region Properties

		public RootViewModel RootModel => m_rootModel;

		public BAApplication Application => m_rootModel.Application;

		public virtual ICommand CloseCommand => m_rootModel.CloseCommand;

		#endregion

		#region Methods

		public virtual void Refresh()
		{
			RootModel.EnsureUILanguage();
			// Invoke blocks until UIRefresh has finished on the dispatcher thread. It runs after
			// the UI language has been ensured.
			RootModel.Application.Dispatcher.Invoke(UIRefresh);
		}

		protected virtual void UIRefresh()
		{
		}

		protected void CloseView()
		{
			if (Application.Window != null)
				Application.Window.Close();
		}

		private void InternalBusyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			OnBusyChanged(RootModel.IsBusy);
		}

		private void InternalCanceledChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			OnCanceledChanged(RootModel.IsCanceled);
		}

		// Be mindful changes in these calls may concern another thread!
		protected virtual void OnBusyChanged(bool isBusy)
		{
		}

		// Be mindful changes in these calls may concern another thread!
		protected virtual void OnCanceledChanged(bool isCanceled)
		{
		}

		#endregion
	}
}
