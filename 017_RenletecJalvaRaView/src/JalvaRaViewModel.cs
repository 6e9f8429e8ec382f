/*
 * Builds the installer's root view model. Each bundle package that is not a prerequisite becomes a
 * managed package in the repository, and that package's own lambdas build its plan and its
 * component view model. Each installer state gets its page. The error and finished pages are kept
 * in fields so the error and finish callbacks can hand them the error code, the planned action and
 * the restart result.
 */
using System.Linq;
using Renletec.BA.Common;
using Renletec.BA.Common.Packaging;
using Renletec.BA.Common.ViewModels;
using WixToolset.BootstrapperApplicationApi;

namespace Renletec.JalvaRa.View
{
    /// <summary>
    /// The installer's states: 002's pages, with the bundle's packages as the components to install.
    /// </summary>
    public class JalvaRaViewModel : RootViewModel
    {
        private ErrorViewModel m_error;
        private FinishedViewModel m_finished;

        public JalvaRaViewModel(BAApplication baRoot) : base(baRoot)
        {
            // Prerequisites are never requested (OnPlanPackageBegin), so they are no component.
            foreach (var id in Application.Bundle.Packages.Where(p => !p.Value.PrereqPackage).Select(p => p.Key))
            {
                // package is declared inside the loop, so each lambda below captures its own
                // package rather than the last one registered.
                var package = new ManagedPackage(id, null);
                package.Plan = (model, state) => new ManagedPackagePlan(package, state);
                package.ViewModelBuilder = (state, model) => new ComponentViewModel(package, state, model);
                PackageRepository.RegisterPackage(package);
            }
        }

        protected override void CreateStateViewModels()
        {
            // One instance serves both the installation and the upgrade state, so both show the
            // same component selection.
            var install = new InstallViewModel(this);
            m_stateViewModels[StateView.Initialization] = new InitializeViewModel(this);
            m_stateViewModels[StateView.Installation] = install;
            m_stateViewModels[StateView.Upgrade] = install;
            m_stateViewModels[StateView.Error] = m_error = new ErrorViewModel(this);
            m_stateViewModels[StateView.Progress] = new ProgressViewModel(this);
            m_stateViewModels[StateView.Finished] = m_finished = new FinishedViewModel(this);
            m_stateViewModels[StateView.Uninstall] = new UninstallViewModel(this);
            m_stateViewModels[StateView.Downgrade] = new DowngradeViewModel(this);
            m_stateViewModels[StateView.Layout] = new LayoutViewModel(this);
        }

        /// <summary>
        /// m_error is assigned only in CreateStateViewModels, so this needs that call to have run
        /// first.
        /// </summary>
        protected override void OnError(int errorCode)
        {
            m_error.Status = errorCode;
        }

        protected override void OnInstallationFinished(LaunchAction plannedAction, ApplyRestart restart)
        {
            m_finished.PlannedAction = plannedAction;
            m_finished.Restart = restart;
        }
    }
}
