/*
 * Adapts the shared production-start orchestration to the mill center SE operations view model.
 * The base receives the view model's context, its interaction service and a fixed set of message
 * strings, and this class supplies the view-specific steps. It delegates workflow choice to the
 * view model and its settings, commits order edits before accepting a workflow, stops on a missing
 * model, and takes the empty-side fill action from settings.
 */
using Renletec.Common.Prism.Interactivity;
using Renletec.DAL.Orchestration;
using Renletec.Module.MC.Client.Utility;
using Renletec.Module.MC.Client.ViewModels;

namespace Renletec.Module.MC.Client.Orchestration
{
    internal class SEProductionStartOrchestration : ProductionStartOrchestration
    {
        private readonly MillCenterSEOperationsViewModel viewModel;

        public SEProductionStartOrchestration(MillCenterSEOperationsViewModel viewModel)
            : base(viewModel.Context, viewModel.InteractionService, CreateStringResources())
        {
            this.viewModel = viewModel;
        }


        #region ProductionStartOrchestration overrides

        protected override DAL.Workflow SelectWorkflow()
        {
            var workflow = viewModel.SelectWorkflow(
                viewModel.Settings.UidWorkflow,
                viewModel.SelectWorkflowRequest,
                viewModel.Settings.ShowWorkflowSelector);

            // CommitChanges runs only once a workflow was chosen; if it fails, the selection is
            // dropped and null is returned, so production does not start on unsaved order edits.
            if (workflow != null && !viewModel.OrderEditor.CommitChanges()) {
                workflow = null;
            }
            return workflow;
        }

        private static StringResources CreateStringResources()
        {
            return new StringResources()
            {
                ID_MSG_PRODUCTION_START = Module.MC.Client.Resources.Messages.ID_MSG_PRODUCTION_START,
                ID_W_INCOMPATIBLE_MODEL = Infrastructure.Interactivity.Resources.Messages.ID_W_INCOMPATIBLE_MODEL,
                ID_E_NO_FLIPSIDE = Infrastructure.Interactivity.Resources.Messages.ID_E_NO_FLIPSIDE,
                ID_E_NO_ORDER = Module.MC.Client.Resources.Messages.ID_E_NO_ORDER,
                ID_E_START_GENERIC = Module.MC.Client.Resources.Messages.ID_E_START_GENERIC,
                ID_MSG_CONFIRM_FILL_LEFT = Infrastructure.Interactivity.Resources.Messages.ID_MSG_CONFIRM_FILL_LEFT,
                ID_MSG_CONFIRM_FILL_RIGHT = Infrastructure.Interactivity.Resources.Messages.ID_MSG_CONFIRM_FILL_RIGHT
            };
        }

        protected override bool ConfirmContinueOnNoModel()
        {
            // Returning false after the error message stops the start rather than asking whether
            // to continue without a model.
            InteractivityServiceExtensions.SafeShowMessage(viewModel.InteractionService,
                Module.MC.Client.Resources.Messages.ID_E_NO_MODEL, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            return false;
        }

        protected override FillEmptySideAction GetFillEmptySideAction()
            => viewModel.Settings.FillSideAction;
        #endregion

    }
}
