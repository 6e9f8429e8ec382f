/*
 * Base for multi-page wizards. It keeps the current page index and exposes Next and Back commands
 * that move it by one and announce the change. Both commands are disabled while the root model is
 * busy or canceled. Back is also disabled on page 0.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Prism.Commands;
using Renletec.Common.Utility;

namespace Renletec.BA.Common.ViewModels
{
	public class WizardViewModel : StateViewModel
	{
		#region Constructor

		protected WizardViewModel(RootViewModel rootModel, int initialPage)
			: base(rootModel)
		{
			m_selectedPage = initialPage;

			m_cmdNext = new DelegateCommand(OnNextExecute, OnNextCanExecute);
			m_cmdBack = new DelegateCommand(OnBackExecute, OnBackCanExecute);
		}

		#endregion

		#region Properties

		/// <summary>
		/// The setter raises no notification. After changing the page, derived classes call
		/// NotifyPageChanged so that bindings and both commands update.
		/// </summary>
		public int SelectedPage
		{
			get => m_selectedPage;
			protected set => m_selectedPage = value;
		}

		public ICommand NextCommand => m_cmdNext;

		public ICommand BackCommand => m_cmdBack;

		#endregion

		#region Methods

		protected void NotifyPageChanged()
		{
			NotifyPropertyChanged(kSelectedPageArgs);

			m_cmdNext.RaiseCanExecuteChanged();
			m_cmdBack.RaiseCanExecuteChanged();
		}

		/// <summary>
		/// Queues the raise on the dispatcher instead of raising it inline, and refreshes only the
		/// chosen command.
		/// </summary>
		protected void RefreshNavigationCommand(NavigationCommandType navigationCommand)
		{
			Application.Dispatcher.BeginInvoke(new Action(() =>
			{
				switch (navigationCommand)
				{
				case NavigationCommandType.Next:
					m_cmdNext.RaiseCanExecuteChanged();
					break;
				case NavigationCommandType.Back:
					m_cmdBack.RaiseCanExecuteChanged();
					break;
				}
			}));
		}

		// Be mindful changes in these calls may concern another thread!
		protected virtual bool OnNextCanExecute()
		{
			// Only the busy and canceled states gate Next here. No upper page limit is checked.
			return !RootModel.IsBusy && !RootModel.IsCanceled;
		}

		// Be mindful changes in these calls may concern another thread!
		protected virtual void OnNextExecute()
		{
			m_selectedPage++;
			NotifyPageChanged();
		}

		// Be mindful changes in these calls may concern another thread!
		protected virtual bool OnBackCanExecute()
		{
			if (RootModel.IsBusy || RootModel.IsCanceled)
				return false;

			// From page 2, Back moves to 1 and then to 0. At 0 this returns false and the command
			// disables.
			return 0 != m_selectedPage;
		}

		// Be mindful changes in these calls may concern another thread!
		protected virtual void OnBackExecute()
		{
			m_selectedPage--;
			NotifyPageChanged();
		}

		#endregion

		#region Enums

		protected enum NavigationCommandType
		{
			Next,
			Back,
		};

		#endregion

		#region Members

		readonly DelegateCommand m_cmdNext;
		readonly DelegateCommand m_cmdBack;
		int m_selectedPage;

		static readonly PropertyChangedEventArgs kSelectedPageArgs = PropertyExtensions.CreateEventArgs<WizardViewModel>(m => m.SelectedPage);

		#endregion
	}
}
