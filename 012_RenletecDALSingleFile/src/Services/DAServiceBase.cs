/*
 * Base for the dataset-backed data services, each of which mirrors the running state of the shared
 * DatasetManager. It learns of changes through start and stop events on the Prism event aggregator
 * and republishes each as its own start or stop, so listeners can track the service itself. Access
 * to the model and to blob paths checks the manager directly and throws while it is stopped.
 * Transaction calls are accepted but do nothing.
 */
using Renletec.DAL.Services;
using Renletec.DAL.SingleFile.Dataset;
using Prism.Events;
using System;
using System.Data;

namespace Renletec.DAL.SingleFile.Services
{
    public abstract class DAServiceBase : IDAServiceBase, IServiceBase, ITransactionManager
    {
        protected DAServiceBase(DatasetManager manager, IEventAggregator eventAggregator)
        {
            this.DatasetManager = manager;
            EventAggregator = eventAggregator;
            IsRunning = manager.IsRunning;

            // Subscriptions keep a strong reference and run on the publisher's thread; the filter
            // admits only events sent by a DatasetManager, so services ignore the events other
            // services republish.
            EventAggregator.GetEvent<ServiceStartedEvent>().Subscribe(OnDataManagerStarted, ThreadOption.PublisherThread, true, IsDataManagerServiceEvent);
            EventAggregator.GetEvent<ServiceStoppedEvent>().Subscribe(OnDataManagerStopped, ThreadOption.PublisherThread, true, IsDataManagerServiceEvent);
        }

        internal DatasetManager DatasetManager { get; private set; }

        internal IEventAggregator EventAggregator { get; private set; }

        public bool IsRunning { get; protected set; }

        public void BeginTransaction()
        {
        }

        public void BeginTransaction(IsolationLevel isolationLevel)
        {
        }

        public void CommitTransaction()
        {
        }

        public void RollbackTransaction()
        {
        }

        internal FileModel GetDatasetModel()
        {
            // Checks the manager's own state rather than IsRunning, so it is correct even before
            // Initialize has run.
            if (!this.DatasetManager.IsRunning)
            {
                throw new InvalidOperationException("Dataset manager service not running");
            }
            return this.DatasetManager.Model;
        }

        internal string GetStationID()
        {
            return this.DatasetManager.StationID;
        }

        internal string CreateBlobPath()
        {
            if (!this.DatasetManager.IsRunning)
            {
                throw new InvalidOperationException("Dataset manager service not running");
            }
            return this.DatasetManager.CreateBlobPath();
        }

        protected virtual void OnDataManagerStarted(IServiceBase service)
        {
            IsRunning = true;
            EventAggregator.GetEvent<ServiceStartedEvent>().Publish(this);
        }

        protected virtual void OnDataManagerStopped(IServiceBase service)
        {
            IsRunning = false;
            EventAggregator.GetEvent<ServiceStoppedEvent>().Publish(this);
        }

        private bool IsDataManagerServiceEvent(IServiceBase service)
        {
            return service is DatasetManager;
        }

        internal void Initialize()
        {
            // Run by the container initializer after construction: a manager started before this
            // service existed sends no further start event, so the start handling is replayed
            // here.
            if (this.DatasetManager.IsRunning)
            {
                OnDataManagerStarted(this.DatasetManager);
            }
        }
    }
}
