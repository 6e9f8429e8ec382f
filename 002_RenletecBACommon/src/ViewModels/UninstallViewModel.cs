/*
 * Drives the uninstall page. Refreshing the page asks the root model to plan an uninstall. When
 * the engine reports the plan complete, the page republishes the packages planned for removal and
 * re-evaluates its Uninstall command. Executing that command applies the plan through the root
 * model. The command stays disabled while the root model is busy or canceled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Renletec.BA.Common.Packaging;
using Renletec.BA.Common.ViewModels;
using Prism.Commands;
using WixToolset.BootstrapperApplicationApi;
using Renletec.Common.Utility;

namespace Renletec.BA.Common.ViewModels
{
	public class UninstallViewModel : StateViewModel
	{
		#region Constructor

		public UninstallViewModel(RootViewModel rootModel)
			: base(rootModel)
		{
			m_cmdUninstall = new DelegateCommand(OnUinstallExecute, OnUninstallCanExecute);

			Application.PlanComplete += OnPlanComplete;
		}

		#endregion

		#region Properties

		public ICommand UninstallCommand => m_cmdUninstall;

		/// <summary>
		/// Builds new PlannedPackage objects on every read. It keeps only the entries whose planned
		/// action is Uninstall and looks up each display name from the application.
		/// </summary>
		public IEnumerable<PlannedPackage> InstalledPackages => RootModel.PlannedPackages
			.Where(p => p.Value == ActionState.Uninstall)
			.Select(p => new PlannedPackage(p.Key, ActionState.Uninstall, Application.GetPackageDisplayName(p.Key)));

		#endregion

		#region Methods

		public override void Refresh()
		{
			base.Refresh();

			// BeginInvoke only queues the plan request, so planning starts after this Refresh,
			// including the base refresh, has returned.
			Application.Dispatcher.BeginInvoke(new Action(() => RootModel.Plan(LaunchAction.Uninstall)));
		}

		// Be mindful changes in these calls may concern another thread!
		protected override void OnBusyChanged(bool isBusy)
		{
			m_cmdUninstall.RaiseCanExecuteChanged();
		}

		// Be mindful changes in these calls may concern another thread!
		protected override void OnCanceledChanged(bool isCanceled)
		{
			m_cmdUninstall.RaiseCanExecuteChanged();
		}

		bool OnUninstallCanExecute()
		{
			// No uninstalling twice...
			return !RootModel.IsBusy && !RootModel.IsCanceled;
		}

		void OnUinstallExecute()
		{
			RootModel.Apply();
		}

		protected virtual void OnPlanComplete(object sender, PlanCompleteEventArgs e)
		{
			NotifyPropertyChanged(kInstalledPackagesArgs);

			// The command re-check is queued on the dispatcher rather than raised inline from the
			// engine's event.
			Application.Dispatcher.BeginInvoke(new Action(() => m_cmdUninstall.RaiseCanExecuteChanged()));
		}

		#endregion

		#region Members

		readonly DelegateCommand m_cmdUninstall;

		static readonly PropertyChangedEventArgs kInstalledPackagesArgs = PropertyExtensions.CreateEventArgs<UninstallViewModel>(m => m.InstalledPackages);

		#endregion
	}
}
