/*
 * Caches workflow data from the workflow data service. It holds action and state description
 * resources keyed by int, and workflows keyed by uid, each behind a Lazy so that loading waits
 * until the first read. The two resource dictionaries expire after
 * GlobalParams.WorkflowManagerRefreshInterval, counted from when their loader was created. The
 * workflow dictionary is replaced only by Refresh, which also runs when a workflow service starts
 * or stops. While the service is missing or not running, every loader yields an empty dictionary.
 * The finish and cancel methods forward straight to the service.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Renletec.Common.Utility;
using Renletec.DAL.Services;
using Prism.Events;

namespace Renletec.DAL.Models
{
    public class WorkflowManager : ManagerViewModel
    {
     // Fields

        static readonly PropertyChangedEventArgs kResetArgs = new PropertyChangedEventArgs(String.Empty);        
        /// <summary>
        /// Used by SetDefaultWorkflow so that bindings re-read DefaultWorkflow after the chosen uid
        /// changes.
        /// </summary>
        static readonly PropertyChangedEventArgs kDefaultWorkflowArgs = PropertyExtensions.CreateEventArgs<WorkflowManager>(m => m.DefaultWorkflow);

        Lazy<Dictionary<int, DbResource>> m_actionResourcesLoader;
        /// <summary>
        /// Set by CreateActionResourcesLoader when the loader is created, not when it loads, so
        /// even a loader that was never read ages out.
        /// </summary>
        DateTime m_actionResourceTouchTime;
        Lazy<Dictionary<int, DbResource>> m_stateResourcesLoader;
        DateTime m_stateResourceTouchTime;
        Lazy<Dictionary<Guid, Workflow>> m_workflowLoader;

        /// <summary>
        /// Guid.Empty means no default has been chosen, and DefaultWorkflow then falls back to the
        /// first workflow enumerated.
        /// </summary>
        Guid m_defaultWorkflowUid = Guid.Empty;

     // Constructors

        public WorkflowManager(IWorkflowDAService2 workflowDA, IOrderDAService orderDA, IEventAggregator eventAggregator) : base(eventAggregator)
        {
            WorkflowDAService = workflowDA;
            OrderDAService = orderDA;

            m_actionResourcesLoader = CreateActionResourcesLoader();
            m_stateResourcesLoader = CreateStateResourcesLoader();
            m_workflowLoader = CreateWorkflowLoader();
        }

     // Properties

        public IWorkflowDAService2 WorkflowDAService { get; private set; }
        public IOrderDAService OrderDAService { get; private set; }

        public Dictionary<int, DbResource> ActionResources
        {
            get
            {
                // For example, with a 30-minute interval, a read 31 minutes after the loader was
                // created replaces it and loads again. Unlike ListManager, no change notification
                // is raised here.
                if (DateTime.Now - m_actionResourceTouchTime > GlobalParams.WorkflowManagerRefreshInterval)
                {
                    m_actionResourcesLoader = CreateActionResourcesLoader();
                }

                return m_actionResourcesLoader.Value;
            }
        }

        public Dictionary<int, DbResource> StateResources
        {
            get
            {
                if (DateTime.Now - m_stateResourceTouchTime > GlobalParams.WorkflowManagerRefreshInterval)
                {
                    m_stateResourcesLoader = CreateStateResourcesLoader();
                }

                return m_stateResourcesLoader.Value;
            }
        }

        public Dictionary<Guid, Workflow> Workflows { get { return m_workflowLoader.Value; } }
        
        public Workflow DefaultWorkflow
        {
            get
            {
                if (Guid.Empty == m_defaultWorkflowUid)
                {
                    // This is whichever entry the dictionary enumerates first. It is null when
                    // there are no workflows, for example while the service is stopped.
                    return Workflows.Values.FirstOrDefault();
                }

                Workflow w;
                // A uid that no longer matches a loaded workflow falls back the same way instead
                // of returning null.
                if (false == Workflows.TryGetValue(m_defaultWorkflowUid, out w))
                {
                    return Workflows.Values.FirstOrDefault();
                }

                return w;
            }
        }

     // Methods

        public void Refresh()
        {
            m_actionResourcesLoader = CreateActionResourcesLoader();
            m_stateResourcesLoader = CreateStateResourcesLoader();
            m_workflowLoader = CreateWorkflowLoader();
            // An empty property name tells bindings that all properties, including
            // DefaultWorkflow, may have changed.
            NotifyPropertyChanged(kResetArgs);
        }

        public void FinishAllProductions(OrderEntity order)
        {
            // The entity and item overloads only forward the Uid, so a null argument throws
            // NullReferenceException here.
            this.FinishAllProductions(order.Uid);
        }

        public void FinishAllProductions(OrderItem order)
        {
            this.FinishAllProductions(order.Uid);
        }

        public void FinishAllProductions(Guid uidOrder)
        {
            WorkflowDAService.FinishAllProductions(uidOrder);
        }

        public void CancelAllProductions(OrderEntity order)
        {
            this.CancelAllProductions(order.Uid);
        }

        public void CancelAllProductions(OrderItem order)
        {
            this.CancelAllProductions(order.Uid);
        }

        public void CancelAllProductions(Guid uidOrder)
        {
            WorkflowDAService.CancelAllProductions(uidOrder);
        }

        public void CancelProduction(ProductionEntity production)
        {
            // Unlike the other overloads, this one passes the whole entity to the service rather
            // than its uids.
            WorkflowDAService.CancelProduction(production);
        }

        public void CancelProduction(ProductionItem production)
        {
            WorkflowDAService.CancelProduction(production.UidOrder, production.Uid);
        }

        public void CancelProduction(Guid uidOrder, Guid uidProduction)
        {
            WorkflowDAService.CancelProduction(uidOrder, uidProduction);
        }

        public void SetDefaultWorkflow(Guid uidWorkflow)
        {
            m_defaultWorkflowUid = uidWorkflow;
            // Raised even when the uid matches no workflow; DefaultWorkflow then resolves through
            // its fallback.
            NotifyPropertyChanged(kDefaultWorkflowArgs);
        }

     // ManagerViewModel

        protected override bool OnAcceptServiceEvent(IServiceBase service)
        {
            return service is IWorkflowDAService;
        }

        protected override void OnServiceStarted(IServiceBase service)
        {
            base.OnServiceStarted(service);
            Refresh();
        }

        protected override void OnServiceStopped(IServiceBase service)
        {
            base.OnServiceStopped(service);
            // Refresh only creates new loaders, and each loader checks IsRunning at its first read
            // to decide between the service and an empty result.
            Refresh();
        }

     // Private Methods

        Dictionary<int, DbResource> LoadActionResources()
        {
            if (WorkflowDAService == null || !WorkflowDAService.IsRunning)
            {
                return new Dictionary<int, DbResource>();
            }
            return WorkflowDAService.LoadActionDescriptions();
        }

        Dictionary<int, DbResource> LoadStateResources()
        {
            if (WorkflowDAService == null || !WorkflowDAService.IsRunning)
            {
                return new Dictionary<int, DbResource>();
            }
            return WorkflowDAService.LoadStateDescriptions();
        }

        Dictionary<Guid, Workflow> LoadWorkflowList()
        {
            if (WorkflowDAService == null || !WorkflowDAService.IsRunning)
            {
                return new Dictionary<Guid, Workflow>();
            }

            Dictionary<Guid, Workflow> dic = WorkflowDAService.LoadWorkflows();
            foreach (Workflow w in dic.Values)
            {
                // Every loaded workflow has both services attached, which changes the objects
                // returned by LoadWorkflows.
                w.WorkflowDAService = WorkflowDAService;
                w.OrderDAService = OrderDAService;
            }
            return dic;
        }

        Lazy<Dictionary<int, DbResource>> CreateStateResourcesLoader()
        {
            // Stamping the time here rather than in LoadStateResources means expiry counts from
            // loader creation, whether or not it has loaded yet.
            m_stateResourceTouchTime = DateTime.Now;
            return new Lazy<Dictionary<int, DbResource>>(() => LoadStateResources());
        }

        Lazy<Dictionary<int, DbResource>> CreateActionResourcesLoader()
        {
            m_actionResourceTouchTime = DateTime.Now;
            return new Lazy<Dictionary<int, DbResource>>(() => LoadActionResources());
        }

        Lazy<Dictionary<Guid, Workflow>> CreateWorkflowLoader()
        {
            return new Lazy<Dictionary<Guid, Workflow>>(() => LoadWorkflowList());
        }
    }
}
