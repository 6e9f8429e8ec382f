/*
 * Tracks the current production and drives workflow operations on it. Unlike client and order, one
 * ProductionEntity instance, m_currentProduction, is reused: the lazy loader reinitializes or
 * reloads it, and UidProduction reads its Uid once the loader has run. Loading a production also
 * fills m_wfactions with the actions its workflow offers, and each reset replaces that dictionary
 * and rebuilds the tracking list. Starting a production validates the order's model data, exports
 * both sides' meshes and passes them to the workflow. Later actions, cancels and priority changes
 * refresh the current production or publish GetList so that production lists reload.
 */
using System;
using System.Collections.Generic;

using Rig.Interop;
using Rig.Interop.Core;

using Renletec.Common;
using Renletec.Common.Data;
using Renletec.Common.Utility;
using Renletec.DAL.Extensions;
using Renletec.DAL.Services;

namespace Renletec.DAL.Models
{
	partial class ContextManager
	{
		public ProductionEntity Production { get { return m_productionLazyLoader.Value; } }
		public Guid UidProduction { get { return IsProductionReady ? m_currentProduction.Uid : m_productionRollback.Current; } }
		public bool IsProductionReady { get { return m_productionLazyLoader.IsValueCreated; } }

		/// <summary>
		/// Returns the dictionary itself; it is replaced, not cleared, on reset and reload, so a
		/// kept reference goes on holding the old actions.
		/// </summary>
		public Dictionary<int, WorkflowAction> ProductionActions { get { return m_wfactions; } }

		public bool LoadProduction(Guid uidProduction)
		{
			// Load only different product, otherwise it is safe to assume
			// that lazy load flag is initialized and UID is correct
			if (uidProduction == UidProduction)
				return true;

			return InternalLoadProduction(uidProduction);
		}

		public void CheckProductionStartConditions(Workflow workflow)
		{
			if (workflow == null)
				throw new ArgumentNullException("workflow");

			// A production can only be started for a saved order.
			if (UidOrder == Guid.Empty)
				throw new InvalidOperationException();

			// Load complete model data before validation
			LoadOrderModel();

			// NOTE
			//  first check whether model data is present
			//  then check model data
			if (!Order.LeftModel.HasData && !Order.RightModel.HasData)
				throw new ProductionStartNoModelException();

			// Both flags are evaluated, and the start fails if either side is incompatible; for
			// example, an order with only left data still needs the right model's IsCompatible to
			// be true.
			if (!(Order.LeftModel.IsCompatible & Order.RightModel.IsCompatible))
				throw new ProductionStartIncompatibleModelException();

			// Skip check for non print jobs
			if (workflow.IsPrintWorkflow())
				CheckFlipsidePresent();
		}

		public void StartProduction(Workflow workflow, bool fillEmptySide)
		{
			if (workflow == null)
				throw new ArgumentNullException("workflow");

			if (UidOrder == Guid.Empty)
				throw new InvalidOperationException("Production not loaded");

			LoadOrderModel();

			// Print workflows export the meshes with gluing; other workflows export the original
			// meshes.
			Rig.Interop.Core.Model.MeshExportType meshMode = workflow.IsPrintWorkflow() ?
				Rig.Interop.Core.Model.MeshExportType.WithGluing :
				Rig.Interop.Core.Model.MeshExportType.Original;

			OrderGeometry gLeft = Order.ExportProductionMesh(ShapeDesign.Left, meshMode);
			OrderGeometry gRight = Order.ExportProductionMesh(ShapeDesign.Right, meshMode);

			// With fillEmptySide, the side that has data is copied onto the empty one; for
			// example, when only the right side has data, gRight is copied into gLeft, so the
			// workflow receives two meshes. When both sides are empty, the first branch still
			// runs.
			if (!gLeft.HasData & fillEmptySide)
				gRight.CopyTo(gLeft);
			else if (!gRight.HasData & fillEmptySide)
				gLeft.CopyTo(gRight);

			// The new production is announced with New, and LoadProduction then makes it current
			// and publishes Load.
			Guid uidProduction = workflow.StartProduction(Order, gLeft, gRight);
			EventAggregator.GetEvent<ContextManagerProductionEvent>().Publish(new ContextManagerEventArgs(EntityAction.New));

			LoadProduction(uidProduction);
		}

		public void ReproduceProduction()
		{
			// The workflow is looked up by the current production's UidWorkflow; reading
			// Production may load the entity first.
			ReproduceProduction(WorkflowManager.Workflows[Production.UidWorkflow]);
		}

		public void ReproduceProduction(Workflow workflow)
		{
			// A nonzero Priority is passed on as true.
			Guid uidProduction = workflow.Reproduce(Production,
				Production.Priority != 0);

			EventAggregator.GetEvent<ContextManagerProductionEvent>().Publish(new ContextManagerEventArgs(EntityAction.GetList));

			LoadProduction(uidProduction);
		}

		public void CancelProduction()
		{
			// After the cancel, tracking and actions are rebuilt for the same entity and Save is
			// published.
			WorkflowManager.Workflows[Production.UidWorkflow].CancelProduction(Production);
			UpdateCurrentProductionAfterAction();
		}

		public void FinishAllProductions()
		{
			CancelOrFinishAllProductions(true);
		}

		public void CancelAllProductions()
		{
			CancelOrFinishAllProductions(false);
		}

		public void ExecuteProductionAction(WorkflowAction action)
		{
			ExecuteProductionAction(action, null);
		}

		public void ExecuteProductionAction(WorkflowAction action, string comment)
		{
			WorkflowManager.Workflows[Production.UidWorkflow].ExecuteAction(Production, action, comment);
			UpdateCurrentProductionAfterAction();
		}

		public void ExecuteProductionAction(ProductionEntity production, WorkflowAction action)
		{
			ExecuteProductionAction(production, action, null);
		}

		/// <summary>
		/// Works on any saved production, not only the current one; UpdateProductionAfterAction
		/// refreshes the context only when the production is the current one or belongs to the
		/// current order.
		/// </summary>
		public void ExecuteProductionAction(ProductionEntity production, WorkflowAction action, string comment)
		{
			if (null == production)
				throw new ArgumentNullException();

			// A new entity has no stored record for the workflow to act on.
			if (production.IsNew) throw new ArgumentException();

			Workflow workflow = WorkflowManager.Workflows[production.UidWorkflow];
			workflow.ExecuteAction(production, action, comment);
			workflow.GetActions(production);
			UpdateProductionAfterAction(production.Uid, production.UidOrder);
		}

		public void ChangePriority(ProductionItem production, bool highPriority)
		{
			if (production == null)
				throw new ArgumentNullException();

			// Priority is changed in the store by Uid; the ProductionEntity overload below does
			// the same with its own Uid and UidOrder.
			ProductionDAService.ChangePriority(production.Uid, highPriority);
			UpdateProductionAfterAction(production.Uid, production.UidOrder);
		}

		public void ChangePriority(ProductionEntity production, bool highPriority)
		{
			if (production == null)
				throw new ArgumentNullException();
			
			ProductionDAService.ChangePriority(production.Uid, highPriority);
			UpdateProductionAfterAction(production.Uid, production.UidOrder);
		}

		#region Productions

		// Cached current production
		private ProductionEntity m_currentProduction;

		private Lazy<ProductionEntity> m_productionLazyLoader;
		private RollbackContext m_productionRollback;

		/// <summary>
		/// Actions offered by the current production's workflow, keyed by int; the dictionary is
		/// empty when there is no production or its workflow is not registered.
		/// </summary>
		private Dictionary<int, WorkflowAction> m_wfactions = new Dictionary<int, WorkflowAction>();

		private void InitializeProduction()
		{
			m_productionRollback = new RollbackContext(Guid.Empty);
			// Created once and reused for every production; LazyLoadProduction only reinitializes
			// or reloads this instance.
			m_currentProduction = InstanceOf<ProductionEntity>.Create();
			m_currentProduction.InitNew();
			m_productionLazyLoader = CreateProductionLazyLoader();
		}

		private Lazy<ProductionEntity> CreateProductionLazyLoader()
		{
			return new Lazy<ProductionEntity>(LazyLoadProduction, true);
		}

		private ProductionEntity LazyLoadProduction()
		{
			// Inside the factory IsProductionReady is still false, so UidProduction comes from the
			// rollback Current.
			if (Guid.Empty == UidProduction)
			{
				m_currentProduction.InitNew();
			}
			else
			{
				m_currentProduction.Load(m_productionRollback.Current, ProductionDAService);

				LoadProductionActions();
			}

			return m_currentProduction;
		}

		private void LoadProductionActions()
		{
			Workflow workflow;

			// A production whose workflow is not registered gets an empty action set instead of an
			// error.
			if (WorkflowManager.Workflows.TryGetValue(m_currentProduction.UidWorkflow, out workflow))
				m_wfactions = workflow.GetActions(m_currentProduction);
			else
				m_wfactions = new Dictionary<int, WorkflowAction>();
		}

		private void ResetProduction(Guid newUid)
		{
			// Same push-or-overwrite rule as the client and order resets.
			if (UidProduction != newUid)
				m_productionRollback.Push(newUid);
			else
				m_productionRollback.Current = newUid;

			m_wfactions = new Dictionary<int, WorkflowAction>();

			// Reset only loaded entity
			m_productionLazyLoader.Reset(() => m_productionLazyLoader = CreateProductionLazyLoader());
			// Tracking entries belong to the production, so they are rebuilt after each production
			// reset.
			ResetProductionTracking();
		}

		private void CancelOrFinishAllProductions(bool finish)
		{
			// Nothing to do without a saved order.
			if (UidOrder == Guid.Empty)
				return;

			if (finish)
				WorkflowManager.FinishAllProductions(UidOrder);
			else
				WorkflowManager.CancelAllProductions(UidOrder);

			EventAggregator.GetEvent<ContextManagerProductionEvent>().Publish(new ContextManagerEventArgs(EntityAction.GetList));

			// Reloads the current production so that its state after the bulk change is read
			// again; with no current production, InternalLoadProduction returns false and nothing
			// is reloaded.
			InternalLoadProduction(UidProduction);
		}

		private bool InternalLoadProduction(Guid uidProduction)
		{
			if (Guid.Empty == uidProduction)
				return false;

			// For a missing production the method returns false and leaves the context unchanged.
			if (!ProductionDAService.Exists(uidProduction))
				return false;

			ResetProduction(uidProduction);

			EventAggregator.GetEvent<ContextManagerProductionEvent>().Publish(new ContextManagerEventArgs(uidProduction, EntityAction.Load));

			return true;
		}

		private void UpdateCurrentProductionAfterAction()
		{
			// Reset production tracking collection before send the changes notifications
			ResetProductionTracking();

			// Re-load the actions
			LoadProductionActions();

			EventAggregator.GetEvent<ContextManagerProductionEvent>().Publish(new ContextManagerEventArgs(Production.Uid, EntityAction.Save));
		}

		private void UpdateProductionAfterAction(Guid uidProduction, Guid uidOrder)
		{
			// Check if the production being loaded
			if (uidProduction == UidProduction)
			{
				// update current production
				if (IsProductionReady)
				{
					// A loaded current production is refreshed in place, then its tracking and
					// actions are rebuilt; one not yet loaded only needs the list reload, because
					// the entity is read when first accessed.
					m_currentProduction.Refesh(ProductionDAService);
					UpdateCurrentProductionAfterAction();
				}
				else
				{
					EventAggregator.GetEvent<ContextManagerProductionEvent>().Publish(new ContextManagerEventArgs(EntityAction.GetList));
				}
			}
			// Check if the order is being load
			// In this case no need to reload production entity
			else if (uidOrder == UidOrder)
			{
				// Another production of the current order changed, so only the production list is
				// requested again; changes outside the current order publish nothing.
				EventAggregator.GetEvent<ContextManagerProductionEvent>().Publish(new ContextManagerEventArgs(EntityAction.GetList));
			}
		}

		private void CheckFlipsidePresent()
		{
			// A side without model data counts as Present, so only sides with data can fail the
			// flipside check.
			FlipsideKind flipsideLeft = Order.LeftModel.HasData ?
				Order.LeftModel.Properties.Value<FlipsideKind>("foot/flipside_kind") : FlipsideKind.Present;

			FlipsideKind flipsideRight = Order.RightModel.HasData ?
				Order.RightModel.Properties.Value<FlipsideKind>("foot/flipside_kind") : FlipsideKind.Present;

			// no need to check full flipside kind
			// use two independent checks:

			if (flipsideLeft == FlipsideKind.Absent || flipsideRight == FlipsideKind.Absent)
			{
				// Bit 1 marks the left side absent and bit 2 the right: left only gives 1 and
				// Left, right only gives 2 and Right, both give 3 and Both.
				var index = (flipsideLeft == FlipsideKind.Absent ? 1 : 0) | (flipsideRight == FlipsideKind.Absent ? 2 : 0);

				ShapeDesign side;

				if (1 == index)
					side = ShapeDesign.Left;
				else if (2 == index)
					side = ShapeDesign.Right;
				else
					side = ShapeDesign.Both;

				throw new ProductionStartNoFlipsideException(side);
			}
		}
		#endregion
	}
}
