using System;
using System.Threading.Tasks;
using System.Windows;
using Renletec.Common.Prism.Interactivity;
using Renletec.Common.Prism.Services;
using Renletec.DAL.Models;

namespace Renletec.DAL.Orchestration
{
	/// <summary>
	/// Provides centralized logic for starting a new production.
	/// </summary>
	public abstract class ProductionStartOrchestration
	{
		private readonly IInteractivityService interactivityService;
		private readonly ContextManager contextManager;
		private readonly StringResources stringResources;

		/// <summary>
		/// Obtains the selected workflow from the UI layer.
		/// </summary>
		/// <returns></returns>
		protected abstract Workflow SelectWorkflow();

		/// <summary>
		/// Inquiries the user to confirm the continuation on no model state.
		/// </summary>
		/// <returns></returns>
		protected abstract bool ConfirmContinueOnNoModel();

		/// <summary>
		/// Gets the action performed on flipside services.
		/// </summary>
		/// <returns></returns>
		protected abstract FillEmptySideAction GetFillEmptySideAction();

		/// <summary>
		/// Initializes an instance of ProductionStartOrchestration.
		/// </summary>
		/// <param name="contextManager"></param>
		/// <param name="interactivityService"></param>
		/// <param name="resources"></param>
		protected ProductionStartOrchestration(ContextManager contextManager, IInteractivityService interactivityService, StringResources resources)
		{
			if (interactivityService == null) throw new ArgumentNullException("interactivityService");
			if (contextManager == null) throw new ArgumentNullException("contextManager");
			if (resources == null) throw new ArgumentNullException("resources");

			this.contextManager = contextManager;
			this.interactivityService = interactivityService;
			this.stringResources = resources;
		}

		/// <summary>
		/// Gets the string resources provided by the derived instance.
		/// </summary>
		public StringResources Resources { get { return stringResources; } }

		/// <summary>
		/// Starts the serives evaluating the pre-conditions and notifying the
		/// class implementation of available flexibility.
		/// </summary>
		/// <returns>
		/// The Workflow selected by the user or null if the user did not proceed.
		/// </returns>
		public async Task<Workflow> Run()
		{
			// show UI to select the workflow
			var workflow = this.SelectWorkflow();
			// A null workflow means the user cancelled the selection.
			if (workflow == null) return null;

			// check the production start conditions
			if (!(await CheckProductionStartConditions(workflow))) return null;

			// evaluate state
			var fillEmptySide = EvaluateFillEmptySideState();
			// Null means the user cancelled the fill question, so the production is not started.
			if (!fillEmptySide.HasValue) return null;

			try
			{
				// StartProduction runs on the thread pool so the UI stays responsive. The cursor
				// is reset on both success and failure.
				interactivityService.SafeBeginWaitingCursor();
				await Task.Run(() => contextManager.StartProduction(workflow, fillEmptySide.Value));
				interactivityService.SafeEndWaitingCursor();

				// The success popup is optional; an empty resource string suppresses it.
				if (!string.IsNullOrEmpty(Resources.ID_S_PRODUCTION_START))
					interactivityService.SafeShowPopup(Resources.ID_S_PRODUCTION_START);

				return workflow;
			}
			catch (Exception ex)
			{
				interactivityService.SafeEndWaitingCursor();
				interactivityService.SafeShowMessage(
					Resources.ID_E_START_GENERIC,
					MessageBoxButton.OK,
					MessageBoxImage.Error,
					 ex
				);

				return null;
			}
		}

		/// <summary>
		/// Checks that the selected workflow can start with the current order data.
		/// </summary>
		/// <param name="workflow">The selected workflow.</param>
		/// <returns></returns>
		private async Task<bool> CheckProductionStartConditions(Workflow workflow)
		{
			try
			{
				// The popup is shown before the check, while the waiting cursor is already active.
				interactivityService.SafeBeginWaitingCursor();

				if (!string.IsNullOrEmpty(Resources.ID_MSG_PRODUCTION_START))
				{
					interactivityService.SafeShowPopup(Resources.ID_MSG_PRODUCTION_START);
				}

				await Task.Run(() => contextManager.CheckProductionStartConditions(workflow));
				interactivityService.SafeEndWaitingCursor();
				return true;
			}
			catch (ProductionStartNoModelException)
			{
				interactivityService.SafeEndWaitingCursor();
				// A missing model only blocks the start if the derived class declines to continue.
				if (ConfirmContinueOnNoModel()) return true;
			}
			catch (ProductionStartIncompatibleModelException)
			{
				interactivityService.SafeEndWaitingCursor();
				// The default answer is No, so dismissing the warning does not start the
				// production.
				var result = interactivityService.SafeShowMessage(
					Resources.ID_W_INCOMPATIBLE_MODEL,
					MessageBoxButton.YesNo,
					MessageBoxImage.Warning,
					MessageBoxResult.No
				);
				if (MessageBoxResult.Yes == result) return true;
			}
			catch (ProductionStartNoFlipsideException)
			{
				interactivityService.SafeEndWaitingCursor();
				interactivityService.SafeShowMessage(Resources.ID_E_NO_FLIPSIDE, MessageBoxButton.OK, MessageBoxImage.Hand);
			}
			catch (InvalidOperationException)
			{
				// An InvalidOperationException is treated as a missing order. This catch must stay
				// after the more specific production exceptions and before Exception.
				interactivityService.SafeEndWaitingCursor();
				interactivityService.SafeShowMessage(Resources.ID_E_NO_ORDER, MessageBoxButton.OK, MessageBoxImage.Hand);
			}
			catch (Exception ex)
			{
				interactivityService.SafeEndWaitingCursor();
				interactivityService.SafeShowMessage(
					Resources.ID_E_START_GENERIC,
					MessageBoxButton.OK,
					MessageBoxImage.Error,
					ex
				);
			}

			// Every handled failure, and every declined confirmation, ends here as false.
			return false;
		}

		/// <summary>
		/// Checks the left and right models to determine if we need to service
		/// the flip-side (user inquiry) checks if originally no sides are needed and 
		/// stores the state for the actual start operation.
		/// </summary>
		/// <returns></returns>
		private bool? EvaluateFillEmptySideState()
		{
			// Filling applies only when exactly one side has data.
			if (contextManager.Order.LeftModel.HasData ==
				contextManager.Order.RightModel.HasData)
			{
				// have data or don't have data, in either way, we
				// don't have a side to fill during production
				return false;
			}

			// one has data, so we need to know what to fill up
			var emptySide = contextManager.Order.LeftModel.HasData ?
				Rig.Interop.Core.ShapeDesign.Right : Rig.Interop.Core.ShapeDesign.Left;

			// The derived class decides whether the user is asked; any value other than NeverFill
			// or AlwaysFill falls through to the question.
			var fillEmptySide = GetFillEmptySideAction();
			switch (fillEmptySide)
			{
				case FillEmptySideAction.NeverFill:  // please don't fill
					return false;

				case FillEmptySideAction.AlwaysFill: // always fill without asking
					return true;

				default:									// ask
					// The default answer is Cancel, which returns null and aborts the whole start;
					// No continues without filling.
					var result = interactivityService.SafeShowMessage(
						emptySide == Rig.Interop.Core.ShapeDesign.Left ? Resources.ID_MSG_CONFIRM_FILL_LEFT : Resources.ID_MSG_CONFIRM_FILL_RIGHT,
						MessageBoxButton.YesNoCancel,
						MessageBoxImage.Question,
						MessageBoxResult.Cancel
					);
					if (result == MessageBoxResult.Cancel) return null;
					return (result == MessageBoxResult.Yes);
			}
		}

		/// <summary>
		/// Developer notes:
		/// Note that these resources could be Localized.String, but again, it
		/// is not a big deal as long as these messages are only used without
		/// loc data.
		/// </summary>
		public class StringResources
		{
			public string ID_MSG_PRODUCTION_START { get; set; }

			public string ID_S_PRODUCTION_START { get; set; }

			public string ID_E_START_GENERIC { get; set; }

			public string ID_W_INCOMPATIBLE_MODEL { get; set; }

			public string ID_E_NO_FLIPSIDE { get; set; }

			public string ID_E_NO_ORDER { get; set; }

			public string ID_MSG_CONFIRM_FILL_LEFT { get; set; }

			public string ID_MSG_CONFIRM_FILL_RIGHT { get; set; }
		}
	}
}
