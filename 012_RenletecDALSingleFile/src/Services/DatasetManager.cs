/*
 * Holds one in-memory FileModel of client and order rows, plus a temp folder for blob files that
 * exists only for the life of the service. Initialize creates the folder and the model and then
 * announces the start. Dirty state comes from the ysnModified flag on each row. Dispose deletes
 * the blob files, announces the stop and releases the model; Clear empties both the model and the
 * folder but keeps the service running.
 */
using DryIoc;
using Renletec.Common.Prism.Services;
using Renletec.Common.Utility;
using Renletec.DAL.Services;
using Renletec.DAL.SingleFile.Dataset;
using RalmeLor.Services;
using Prism.DryIoc;
using Prism.Events;
using System;
using System.IO;
using System.Linq;

namespace Renletec.DAL.SingleFile.Services
{
    public sealed class DatasetManager :
        IServiceBase, IDatasetManager
    {
        private IEventAggregator m_eventAggregator;
        private IApplicationService m_appService;
        private FileModel m_model;
        /// <summary>
        /// Null until Initialize runs CreateStoreLayout, so blob paths and store cleanup depend on
        /// Initialize having run first.
        /// </summary>
        private string m_storePath;

        //============
        /// <summary>
        /// [Ctor]
        /// </summary>
        public DatasetManager(
            IEventAggregator eventAggregator,
            IApplicationService appService)
        {
            m_eventAggregator = eventAggregator;
            m_appService = appService;
            this.StationID = "RALMELOR";
        }

        //============
        /// <summary>
        /// [Dtor]
        /// </summary>
        ~DatasetManager()
        {
            // Passes false, so a finalized instance only deletes blob files and never touches the
            // model or publishes events.
            this.Dispose(false);
        }

        //============
        /// <summary>
        /// IsRunning
        /// </summary>
        public bool IsRunning
        {
            get { return m_model != null; }
        }

        //============
        /// <summary>
        /// IsDirty
        /// </summary>
        public bool IsDirty
        {
            get
            {
                if (m_model == null)
                {
                    return false;
                }
                // True as soon as any row in either table carries ysnModified; ClearDirtyState
                // resets these flags, for example after a save.
                return m_model.ClientTable.Any(r => r.ysnModified)
                    || m_model.OrderTable.Any(r => r.ysnModified);
            }
        }

        //============
        /// <summary>
        /// FilePath
        /// </summary>
        public string FilePath { get; set; }

        //============
        /// <summary>
        /// StationID
        /// </summary>
        public string StationID { get; set; }

        //============
        /// <summary>
        /// Model
        /// </summary>
        internal FileModel Model
        {
            get { return m_model; }
        }

        //============
        /// <summary>
        /// Initialize
        /// </summary>
        public void Initialize()
        {
            this.CreateStoreLayout();
            // The folder is created before the model, so blob paths handed out through
            // CreateBlobPath point into an existing directory.
            m_model = new FileModel();
            m_eventAggregator.GetEvent<ServiceStartedEvent>().Publish(this);
        }

        //============
        /// <summary>
        /// CreateBlobPath
        /// </summary>
        internal string CreateBlobPath()
        {
            //create a unique file path
            return m_storePath.Combine(
                string.Format("{0:N}.blob", Guid.NewGuid()));
        }

        //============
        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // Finalization is no longer needed once the managed cleanup has run.
            GC.SuppressFinalize(this);
        }
        private void Dispose(bool disposing)
        {
            // Runs on every call, including from the finalizer; before Initialize the path is
            // null, Directory.Exists returns false and nothing is deleted.
            this.ClearStore();
            // Setting m_model to null makes a second Dispose skip the stop event and the model
            // release.
            if (disposing && m_model != null)
            {
                m_eventAggregator.GetEvent<ServiceStoppedEvent>().Publish(this);
                m_model.Dispose();
                m_model = null;
            }
        }

        //============
        /// <summary>
        /// CreateStoreLayout
        /// </summary>
        private void CreateStoreLayout()
        {
            m_storePath = m_appService.TempFolder.Combine("DataStore");
            m_storePath.EnsureDirectory();
        }

        //============
        /// <summary>
        /// ClearStore
        /// </summary>
        private void ClearStore()
        {
            if (Directory.Exists(m_storePath))
            {
                foreach (var filePath in Directory.EnumerateFiles(m_storePath))
                {
                    // Deletes only files directly in the store folder; subfolders are not
                    // enumerated.
                    filePath.SafeDeleteFile();
                }
            }
        }

        //============
        /// <summary>
        /// Clear
        /// </summary>
        public void Clear()
        {
            // Blob files are deleted only when a model exists, but FilePath is reset in every
            // case.
            if (m_model != null)
            {
                m_model.Clear();
                this.ClearStore();
            }
            this.FilePath = string.Empty;
        }

        //============
        /// <summary>
        /// ClearDirtyState
        /// </summary>
        public void ClearDirtyState()
        {
            if (m_model == null)
            {
                return;
            }
            foreach (var r in m_model.ClientTable)
            {
                r.ysnModified = false;
            }
            foreach (var r in m_model.OrderTable)
            {
                r.ysnModified = false;
            }
        }

    } //class
} //ns
