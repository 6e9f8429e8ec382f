/*
 * Represents a production workflow, and starts, advances, cancels and lists actions for the
 * productions of orders by forwarding to the data-access service held in WorkflowDAService. To
 * start a production it first builds an XML parameter document from the order and notifies every
 * registered workflow listener. It then packs any left and right meshes into an in-memory zip
 * archive and hands that archive to the service. Every forwarding method needs WorkflowDAService
 * to have been set, and only code in this assembly can set it. WorkflowAction pairs an action
 * number with a state number and carries flags about manual use and comments.
 */
using System;
using System.Collections.Generic;
using Renletec.Common;
using Renletec.Common.Prism.Modularity;
using Renletec.DAL.Extensions;
using Renletec.DAL.IO;
using Renletec.DAL.Services;
using Rig.Interop;
using Rig.Interop.Core.Model;
using Rig.Interop.Resources;
using Prism.Ioc;
using System.IO;
using System.Xml;
using Renletec.Common.Xml;

namespace Renletec.DAL
{
    public abstract class Workflow
    {
        /// <summary>
        /// Shared placeholder built once by the static constructor: Guid.Empty uid, empty name,
        /// marked as system, and no start or end action. Its WorkflowDAService is left unset there.
        /// </summary>
        public static readonly Workflow Empty;

        //####################################
        static Workflow()
        {
            Empty = InstanceOf<Workflow>.Create();
            Empty.Uid = Guid.Empty;
            Empty.Name = string.Empty;
            Empty.IsSystem = true;
            Empty.StartAction = null;
            Empty.EndAction = null;
        }

        //####################################
        public Guid Uid { get; set; }
        public string Name { get; set; }
        public bool IsSystem { get; set; }

        public abstract WorkflowAction StartAction { get; set; }
        public abstract WorkflowAction EndAction { get; set; }
    
        /// <summary>
        /// Lock object offered to callers that need to serialize work on one workflow; nothing in
        /// this class locks on it.
        /// </summary>
        public object SyncRoot { get { return m_syncRoot; } }
        private readonly object m_syncRoot = new object();

        /// <summary>
        /// Target of every forwarding method below; the setter is internal, so the assembly must
        /// assign it before any of those methods is called.
        /// </summary>
        public IWorkflowDAService2 WorkflowDAService { get; internal set; }
        internal IOrderDAService OrderDAService { get; set; }

        //####################################
        public Guid StartProduction(OrderEntity order,
            OrderGeometry leftMesh, OrderGeometry rightMesh)
        {
            // The order must not be new, otherwise InvalidOperationException is thrown; both mesh
            // holders must be non-null even when they hold no data.
            if (order == null) throw new ArgumentNullException( "order" );
            if (order.IsNew) throw new InvalidOperationException( );
            if (leftMesh == null) throw new ArgumentNullException( "leftMesh" );
            if (rightMesh == null) throw new ArgumentNullException( "rightMesh" );

            // Listeners are told before the meshes are packed and before the service is called, so
            // an exception from a listener ends the method and the service is never called.
            XmlDocument xmlRequiredParams = CreateRequiredXml( order );
            NotifyProductionStart( this, order, xmlRequiredParams );

            // The stream is disposed when this method returns, so the service must read the
            // archive during the call.
            using (var memStream = new MemoryStream())
            {
                // Example: if the left mesh has data and the right is empty, the archive holds
                // only the left part; if both are empty, no archive is written and null is passed
                // for the stream.
                bool hasModels = leftMesh.HasData || rightMesh.HasData;
                if (hasModels)
                {
                    // Both using blocks must close before the stream is rewound, because the
                    // archive is only complete once the writer and accessor are disposed. The
                    // false argument opens the package for writing; memStream stays open.
                    using (var modelSource = new ZipResourceAccessor( memStream, false ))
                    using (CompositeModelWriter writer = CompositeModelWriter.Create( modelSource ))
                    {
                        if (leftMesh.HasData)
                            writer.Write( CompositeModelPart.LeftMillMesh, leftMesh.Format, leftMesh.Data );
                        if (rightMesh.HasData)
                            writer.Write( CompositeModelPart.RightMillMesh, rightMesh.Format, rightMesh.Data );
                    }
                    // Rewinds so the service reads the archive from its start.
                    memStream.Position = 0;
                }

                return WorkflowDAService.StartProduction(
                    this, order.Uid, xmlRequiredParams, hasModels ? memStream : null, false );
            }
        }

        /// <summary>
        /// These overloads differ only in where the order uid comes from; a null argument throws
        /// NullReferenceException on .Uid rather than ArgumentNullException.
        /// </summary>
        public void FinishAllProductions(OrderEntity order) { FinishAllProductions( order.Uid ); }
        public void FinishAllProductions(OrderItem order) { FinishAllProductions( order.Uid ); }
        public void FinishAllProductions(Guid uidOrder)
        {
            WorkflowDAService.FinishAllProductions(uidOrder);
        }

        public void CancelAllProductions(OrderEntity order) { CancelAllProductions( order.Uid ); }
        public void CancelAllProductions(OrderItem order) { CancelAllProductions( order.Uid ); }
        public void CancelAllProductions(Guid uidOrder)
        {
            WorkflowDAService.CancelAllProductions(uidOrder);
        }

        public void ExecuteAction(ProductionEntity production,
            WorkflowAction action, string comment)
        {
            WorkflowDAService.ExecuteAction(this, production, action, comment);
        }

        public bool TryExecuteAction(ProductionEntity production,
            WorkflowAction action, string comment)
        {
            // Forwards the production's order uid and its own uid; the bool comes straight from
            // the service.
            return TryExecuteAction( production.UidOrder, production.Uid, action, comment );
        }

        public bool TryExecuteAction(ProductionItem production,
            WorkflowAction action, string comment)
        {
            return TryExecuteAction( production.UidOrder, production.Uid, action, comment );
        }

        public bool TryExecuteAction(Guid uidOrder, Guid uidProduction,
            WorkflowAction action, string comment)
        {
            return WorkflowDAService.TryExecuteAction( this, uidOrder, uidProduction, action, comment );
        }

        public Guid Reproduce(ProductionEntity production, bool highPriority)
        {
            if (production == null) throw new ArgumentNullException("production");
            return WorkflowDAService.Reproduce(this, production.UidOrder, production.Uid, highPriority);
        }

        public void CancelProduction(ProductionEntity production)
        {
            if (production == null) throw new ArgumentNullException("production");
            WorkflowDAService.CancelProduction(production);
        }

        public Dictionary<int, WorkflowAction> GetActions(ProductionItem production)
        {
            if (production == null) throw new ArgumentNullException( "production" );
            // Rebuilds the production's current position as a WorkflowAction from its stored
            // Action and State numbers, so the service lists actions for that action-state pair.
            var actionState = new WorkflowAction(production.Action, production.State);
            return GetActions(actionState);
        }

        public Dictionary<int, WorkflowAction> GetActions(ProductionEntity production)
        {
            if (production == null) throw new ArgumentNullException("production");
            var actionState = new WorkflowAction(production.Action, production.State);
            return GetActions(actionState);
        }

        public Dictionary<int, WorkflowAction> GetActions(WorkflowAction actionState)
        {
            if (actionState == null) throw new ArgumentNullException("actionState");
            return WorkflowDAService.GetActions( this, actionState );
        }

        //####################################
        private XmlDocument CreateRequiredXml(OrderEntity order)
        {
            // The root ProductionParams gets one child per order field in a fixed order, each
            // written through WriteString with the order's value as given.
            XmlDocument doc = XmlFactory.CreateDocument("ProductionParams");

            doc.DocumentElement.AddElement("ShoeState").WriteString(order.ShoeState);
            doc.DocumentElement.AddElement("ShoeType").WriteString(order.ShoeType);
            doc.DocumentElement.AddElement("ShoeSize").WriteString(order.ShoeSize);
            doc.DocumentElement.AddElement("ShoeManufacturer").WriteString(order.ShoeManufacturer);
            doc.DocumentElement.AddElement("ShoeModel").WriteString(order.ShoeModel);
            doc.DocumentElement.AddElement("BlockType").WriteString(order.BlockType);
            doc.DocumentElement.AddElement("BlockSize").WriteString(order.BlockSize);
            doc.DocumentElement.AddElement("BlockCover").WriteString(order.BlockCover);
            doc.DocumentElement.AddElement("Extras").WriteString(order.ExtraInfo);
            doc.DocumentElement.AddElement("ModelNote").WriteString(order.ModelNote);
            doc.DocumentElement.AddElement("Inventory").WriteString(order.InventoryTag);

            //####################################
            if (this.IsPrintWorkflow())
            {
                // Reached only when IsPrintWorkflow returns true. In that case a Print/Hardness
                // element is always added, and Left or Right appears only for a model that has
                // data; for example, if only the left model has data, Hardness holds just Left.
                var printNode = doc.DocumentElement.AddElement("Print");
                var hNode = printNode.AddElement("Hardness");

                PrintHardness? value = GetPrintHardness(order.LeftModel);
                if (value != null)
                    hNode.AddElement("Left").WriteEnum(value.Value, false);

                value = GetPrintHardness(order.RightModel);
                if (value != null)
                    hNode.AddElement("Right").WriteEnum(value.Value, false);
            }
            //####################################

            return doc;
        }

        private static void NotifyProductionStart(Workflow workflow, OrderEntity order,
            XmlDocument xmlRequredParams)
        {
            // Resolves every IWorkflowListener registered in the Prism container and calls each in
            // the order returned; a null result means there is nothing to notify.
            var listeners = ContainerLocator.Container.ResolveAllInstances<IWorkflowListener>();
            if (listeners == null) return;
            foreach (var l in listeners)
                l.StartProduction( workflow, order, xmlRequredParams );
        }

        private static PrintHardness? GetPrintHardness(DesignModel model)
        {
            // A model without data yields null, so its hardness element is skipped.
            if (!model.HasData) return null;

            // The print-block submodel is disposed right after its regular hardness is read.
            using( var pbs = model.CreatePrintBlockSubmodel())
                return pbs.RegularHardness.Value;
        }
    }

    /// <summary>
    /// Identifies a point in a workflow by Action and State numbers. The setters are internal, so
    /// outside the assembly only the constructors choose Action and State, and IsManual,
    /// NeedComment and CommentType keep their defaults unless assembly code sets them.
    /// </summary>
    public class WorkflowAction
    {
        public WorkflowAction( ) {}
        public WorkflowAction(int action) { Action = action; }
        public WorkflowAction(int action, int state) { Action = action; State = state; }

        public int State { get; internal set; }
        public int Action { get; internal set; }
        public bool IsManual { get; internal set; }
        public bool NeedComment { get; internal set; }
        public CommentType CommentType { get; internal set; }
    }
}
