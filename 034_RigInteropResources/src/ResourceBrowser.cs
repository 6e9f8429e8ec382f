/*
 * Keeps an in-memory catalog of resource libraries and their resources in a typed data set, and
 * exposes filtered views of both for data binding. Adding a library reads an optional XML catalog
 * through the library's accessor, registers a library row, then loads each file with the
 * subclass's resource extension through the abstract load hook. Each mutating call edits the data
 * set tables and then either accepts the changes and raises PropertyChanged for the affected
 * properties, or rejects all pending changes and rethrows. Deleting a library row triggers a
 * handler that clears a matching default storage library and commits and disposes that library's
 * accessor. Subclasses supply the extension, the schema and the load and save steps.
 */
using Renletec.Common.Utility;
using Renletec.Common.Xml;
using Rig.Interop.Core.Resources;
using Rig.Interop.Resources.ResourceDS;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Xml;

namespace Rig.Interop.Resources
{
    /// <summary>
    /// ResourceBrowser
    /// 
    /// </summary>
    public abstract class ResourceBrowser: InteropObject, INotifyPropertyChanged
    {
        #region Constants and Types
        /// <summary>
        /// Marks which filters are active; used both to pick the filtering branch in
        /// FilterResources and to choose which PropertyChanged notifications RaiseFilterChanged
        /// sends.
        /// </summary>
        [Flags]
        protected enum FilterFlags
        {
            None = 0,
            Library = 1 << 0,
            Search = 1 << 1,
            All = Library | Search,
        }
        /// <summary>
        /// Default catalog file name that ReadLibraryInfo looks for in each library; subclasses can
        /// change it through ResourceLibraryFileName.
        /// </summary>
        const string kCatalogName = "library.xml";
        #endregion
        #region Constructors/Destructors
        /// <summary>
        /// _ctor
        /// </summary>
        public ResourceBrowser()
        {
            // Every library row deletion, whether from RemoveLibrary, RemoveAllLibraries,
            // RemoveInvalidLibraries or Dispose, passes through OnLibrariesDeleting, so the
            // accessor is committed and disposed.
            m_dataSet.Libraries.RowDeleting += OnLibrariesDeleting;
            // Any add, remove or replace in LibraryFilter raises the filter and ResourceView
            // notifications, although the collection has no setter.
            m_libraryFilter.CollectionChanged += OnLibraryFilterChanged;
        }
        #endregion
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
        #region Events Subscribers

        /// <summary>
        /// Notification event that the <see cref="DefaultStorageLibrary"/> changed.
        /// </summary>
        public event EventHandler DefaultStorageLibraryChanged;
        #endregion
        #region Public Proerties
        /// <summary>
        /// Libarary list 
        /// </summary>
        public IEnumerable<IResourceLibrary> Libraries
            => m_dataSet.Libraries.Select<ResourceManagerDS.LibrariesRow, ResourceLibrary>((ResourceManagerDS.LibrariesRow lib) => new ResourceLibrary(lib));

        /// <summary>
        /// Resources (serializeable objects) in loaded libaries
        /// </summary>
        public IEnumerable<IResource> Resources
            => m_dataSet.Resources.Select<ResourceDS.ResourceManagerDS.ResourcesRow, IResource>((ResourceDS.ResourceManagerDS.ResourcesRow r) => r.ResourceObject as IResource);

        /// <summary>
        /// Library ID list  for filtering
        /// </summary>
        public IList<Guid> LibraryFilter
            => m_libraryFilter;

        /// <summary>
        /// Search string to filter resources 
        /// </summary>
        public string SearchFilter
        {
            get
            => m_searchFilter;

            set
            {
                // Null and empty input stay null; other input is trimmed, so whitespace-only input
                // becomes an empty string.
                string newFilter = null;
                if (!string.IsNullOrEmpty(value))
                {
                    newFilter = value.Trim();
                }
                // Nothing changes and nothing is raised when both the old and the new filter are
                // empty.
                if ((string.IsNullOrEmpty(newFilter)) && (string.IsNullOrEmpty(m_searchFilter)))
                {
                    return;
                }
                else if ((string.IsNullOrEmpty(m_searchFilter) == false) && 
                         (string.Compare(m_searchFilter, newFilter, ignoreCase: true) == 0))
                {
                    return;
                }
                // Reached only when the value differs ignoring case. For example, with old "abc",
                // the new value "  Abc " trims to "Abc", compares equal and returns early.
                // Clearing a non-empty filter with null does get here, because comparing a string
                // with null is non-zero.
                m_searchFilter = newFilter;
                RaiseFilterChanged(FilterFlags.Search);
            }
        }

        /// <summary>
        /// Filtered resource list 
        /// </summary>
        public IEnumerable<IResource> ResourceView
            => FilterResources();

        /// <summary>
        /// Filtered library list 
        /// </summary>
        public IEnumerable<SelectableResourceLibrary> LibraryView
            => FilterLibraries();

        /// <summary>
        /// Default library for storing resources.<br/>
        /// null : no default storage library is specified
        /// </summary>
        public IResourceLibrary DefaultStorageLibrary
        {
            get => m_storageLibrary;
            set
            {
                // Non-null values are resolved to the registered library by ID, so the stored
                // object is the wrapper that FindLibrary creates, not the caller's instance.
                if (value != null)
                {
                    // This is a reference comparison. Only the exact stored instance returns
                    // early; any other object, even one with the same library ID, goes through the
                    // lookup and raises the event again.
                    if (m_storageLibrary == value)
                    {
                        return;
                    }
                    var library = FindLibrary(value.LibraryID);
                    if (library == null)
                    {
                        throw new System.Collections.Generic.KeyNotFoundException("Library not found");
                    }
                    // Read-only libraries are refused because SaveResource writes through the
                    // default library's accessor.
                    if (library.ResourceAccessor.IsReadOnly)
                    {
                        throw new System.InvalidOperationException("Library is read-only");
                    }
                    m_storageLibrary = library;
                }
                else
                {
                    // Clearing always raises the change event, even when no library was set;
                    // OnLibrariesDeleting relies on this path.
                    m_storageLibrary = null;
                }

                if (DefaultStorageLibraryChanged != null)
                {
                    DefaultStorageLibraryChanged(this, System.EventArgs.Empty);
                }
            }
        }
        #endregion
        #region Public Methods/Operators
        /// <summary>
        /// Wraps the accessor in a library object and goes through the same validation and rollback
        /// as the overload below.
        /// </summary>
        public IResourceLibrary AddLibrary(IResourceAccessor resourceAccessor)
        {
            return AddLibrary(ResourceLibrary.Create(resourceAccessor));
        }

        /// <summary>
        /// Add a library 
        /// </summary>
        /// <param name="resourceLibrary">Resource library</param>
        /// <exception cref="InvalidLibraryIdentityException">Invalid library ID</exception>
        /// <exception cref="LibraryAlreadyExistsException">Library already exists</exception>
		public IResourceLibrary AddLibrary(IResourceLibrary resourceLibrary)
        {
            // AddLibraryImpl may have added a library row and some resource rows before failing;
            // every catch rejects them before rethrowing.
            try
            {
                var lib = AddLibraryImpl(resourceLibrary);
                AcceptLibraryChanges();
                return lib;

            }
            catch (System.ArgumentException exc)
            {
                // ArgumentException comes from RegisterLibrary when the library ID is Guid.Empty
                // or the name is null or empty.
                RejectLibraryChanges();
                throw new InvalidLibraryIdentityException(resourceLibrary, exc);
            }
            catch (ConstraintException exc)
            {
                // ConstraintException is raised by the data set when the new rows break one of its
                // constraints; it is reported as a duplicate library.
                RejectLibraryChanges();
                throw new LibraryAlreadyExistsException(resourceLibrary, exc);
            }
            catch(Exception)
            {
                RejectLibraryChanges();
                throw;
            }
        }


        /// <summary>
        /// Remove the library from manager.<br/>Does not remove the resources from the storage!
        /// </summary>
        /// <param name="libraryID">ID of the library</param>
        /// <returns>true: successfully removed libarary<br/>false: libary not found</returns>
        public bool RemoveLibrary(Guid libraryID)
        {
            // Returns false without touching the data set when no row has this ID.
            var libRow = InternalFindLibrary(libraryID);
            if (libRow == null)
            {
                return false;
            }
            try
            {
                // Delete fires OnLibrariesDeleting first, which clears a matching default storage
                // library and commits and disposes the accessor.
                libRow.Delete();
                AcceptLibraryChanges();
            }
            catch (Exception)
            {
                RejectLibraryChanges();
                throw;
            }
            return true;
        }

        public void RemoveAllLibraries()
        {
            try
            {
                // Each Delete fires OnLibrariesDeleting, so every accessor is committed and
                // disposed; an exception from a row deletion rejects all pending deletions.
                foreach (var row in m_dataSet.Libraries.Rows)
                {
                    ((ResourceManagerDS.LibrariesRow)row).Delete();
                }

                AcceptLibraryChanges();
            }
            catch (Exception)
            {
                RejectLibraryChanges();
                throw;
            }
        }

        /// <summary>
        ///  Save resource as new to the manager and storage.<br/>
        ///  <seealso cref="DefaultStorageLibrary"/>
        /// </summary>
        /// <param name="resource">Resource to save</param>
        ///  <exception cref="System.InvalidOperationException">Default storage library not set</exception>
        ///  <exception cref="System.Collections.Generic.KeyNotFoundException">ID of parent library is invalid</exception>
        public void SaveResource(IResourceDescriptor resource)
        {
            // Saving without an explicit target requires DefaultStorageLibrary to have been set
            // first.
            if (m_storageLibrary == null)
            {
                throw new System.InvalidOperationException("Default storage library not specified");
            }
            SaveResource(resource, m_storageLibrary);
        }

        /// <summary>
        ///  Save resource as new to the manager and storage.<br/>
        /// </summary>
        /// <param name="resource">Resource to save</param>
        /// <param name="libraryID">ID of the parent library to save resource to</param>
        ///  <exception cref="System.Collections.Generic.KeyNotFoundException">ID of parent library is invalid</exception>
        public void SaveResource(IResourceDescriptor resource, Guid libraryID)
        {
            // The ID must belong to a registered library; otherwise KeyNotFoundException is thrown
            // before anything is written.
            var library = FindLibrary(libraryID);
            if (library == null)
            {
                throw new System.Collections.Generic.KeyNotFoundException("Library not found");
            }
            SaveResource(resource, library);
        }

        /// <summary>
        ///  Save resource as new to the manager and storage.<br/>
        /// </summary>
        /// <param name="resource">Resource to save</param>
        /// <param name="library">Parent library to save resource to</param>
        ///  <exception cref="System.Collections.Generic.KeyNotFoundException">ID of parent library is invalid</exception>
		public void SaveResource(IResourceDescriptor resource, IResourceLibrary library)
        {
            if (resource == null)
            {
                throw new System.ArgumentNullException("resource");
            }
            if (library == null)
            {
                throw new System.ArgumentNullException("library");
            }
            // The read-only check uses the passed object's accessor, and the row lookup below also
            // requires the library to be registered in this browser by ID.
            if (library.ResourceAccessor.IsReadOnly)
            {
                throw new System.InvalidOperationException("Library is read-only");
            }
            var libRow = InternalFindLibrary(library.LibraryID);
            if (libRow == null)
            {
                throw new System.Collections.Generic.KeyNotFoundException("Library not found");
            }
            try
            {
                // The subclass hook receives the registered row; resource rows it adds are
                // accepted here. Any exception rolls back pending resource changes only and leaves
                // the library table untouched.
                SaveResourceImpl(resource, library, libRow);
                AcceptResourceChanges();
            }
            catch(Exception)
            {
                RejectResourceChanges();
                throw;
            }
        }

        /// <summary>
        /// Remove the resource from libary manager.<br/>
		/// The resource must be free from any resource owner. <br/>
		/// Does NOT delete source file!
        /// </summary>
        /// <param name="resourceID">ResourceID</param>
        /// <returns>true: successfully removed<br/>false: resource not found</returns>
        public bool RemoveResource(Guid resourceID)
        {
            // Guid.Empty and -1 match any library and any version. Only the catalog row is
            // removed.
            var resRow = InternalFindResource(resourceID, Guid.Empty, -1);
            if (resRow == null)
            {
                return false;
            }
            try
            {
                resRow.Delete();
                AcceptResourceChanges();
            }
            catch (Exception)
            {
				RejectResourceChanges();
                throw;
            }
            return true;
        }

		/**
		 * Delete resource object by its id. <br/>
		 * Libraries in read-only mode are protected. 
		 */
		public bool DeleteResource(Guid resourceID)
		{
			var resRow = InternalFindResource(resourceID, Guid.Empty, -1);
			if (resRow == null)
			{
				return false;
			}
			// The stored file is removed first when it still exists and its library is writable; a
			// read-only library returns false and keeps the row.
			var resource = resRow.ResourceObject as IResource;
			if (resource.Exists())
			{
				var accessor = resource.Library.ResourceAccessor;
				if (accessor.IsReadOnly)
				{
					return false;
				}
				accessor.DeleteResource(resource);
			}
			// Reached when the file was deleted or no longer exists; the row removal follows the
			// same accept-or-reject pattern as RemoveResource.
			try
			{
				resRow.Delete();
				AcceptResourceChanges();
			}
			catch (Exception)
			{
				RejectResourceChanges();
				throw;
			}
			return true;
		}

        /// <summary>
        /// Find resource in the manager by its ID and library ID
        /// </summary>
        /// <param name="libraryID">library ID to search in</param>
        /// <param name="resourceID">ID of the resource to search for</param>
        /// <param name="version">resource version</param>
        /// <returns>Requested resource object</returns>
		public IResource FindResource(Guid libraryID, Guid resourceID, int version = -1)
        {
            // Returns null when no row matches or the stored object is not an IResource.
            var row = InternalFindResource(resourceID, libraryID, version);
            return row?.ResourceObject as IResource;
        }

         /// <summary>
         /// Find resource in the manager by its ID
         /// </summary>
         /// <param name="resourceID">ID of the resource to search for</param>
         /// <param name="version">resource version</param>
         /// <returns>Requested IResource</returns>
		public IResource FindResource(Guid resourceID, int version = -1)
        {
            var row = InternalFindResource(resourceID, Guid.Empty, version);
            return row?.ResourceObject as IResource;
        }

        /// <summary>
        /// Search for a library in the manager by its ID
        /// </summary>
        /// <param name="libraryID">ID of the library</param>
        /// <returns>Requested IResourceLibrary</returns>
		public IResourceLibrary FindLibrary(Guid libraryID)
        {
            var libRow = InternalFindLibrary(libraryID);
            // Each call wraps the row in a new ResourceLibrary, so two lookups of the same ID
            // return different objects.
            return libRow == null ? null : new ResourceLibrary(libRow);
        }

        /// <summary>
        /// Remove libraries, which does not exist anymore
        /// </summary>
        public int RemoveInvalidLibraries()
        {
            // Returns the number of library rows deleted because their accessor reports it no
            // longer exists; a result of 0 leaves the data set and notifications untouched.
            var removedCounter = 0;
            try
            {
                foreach (ResourceManagerDS.LibrariesRow libRow in m_dataSet.Libraries.Rows)
                {
                    // Each deletion fires OnLibrariesDeleting, which also disposes the accessor
                    // that was just tested.
                    var lib = libRow.ResourceAccessor as IResourceAccessor;
                    if (!lib.Exists())
                    {
                        libRow.Delete();
                        removedCounter++;
                    }
                }
                if (removedCounter != 0)
                {
                    AcceptLibraryChanges();
                }
            }
            catch (Exception)
            {
                RejectLibraryChanges();
                throw;
            }
            return removedCounter;
        }


        /// <summary>
        /// Remove resources, which does not exist anymore
        /// </summary>
        public int RemoveInvalidResources()
        {
            // Same pattern as RemoveInvalidLibraries, applied to resource rows and accepting only
            // the Resources table.
            var removedCounter = 0;
            try
            {
                foreach (ResourceManagerDS.ResourcesRow rsrcRow in m_dataSet.Resources.Rows)
                {
                    var res = rsrcRow.ResourceObject as IResource;
                    if (!res.Exists())
                    {
                        rsrcRow.Delete();
                        removedCounter++;
                    }
                }
                if (removedCounter != 0) 
                {
                    AcceptResourceChanges();
                }
            }
            catch (Exception)
            {
                RejectResourceChanges();
                throw;
            }
            return removedCounter;
        }
        #endregion
        #region Protected Methods/Operators
        /// <summary>
        /// Returns null when no row matches; SingleOrDefault throws InvalidOperationException if
        /// more than one row has the ID.
        /// </summary>
        protected ResourceManagerDS.LibrariesRow InternalFindLibrary(System.Guid libID)
        => m_dataSet.Libraries.SingleOrDefault
                                           (
                                           row => row.LibraryID == libID
                                           );

        /// <summary>
        /// Guid.Empty for libraryID and any negative version act as wildcards. For example, (id,
        /// Empty, -1) matches every version of id in every library, and SingleOrDefault throws
        /// InvalidOperationException if that is more than one row.
        /// </summary>
        protected ResourceManagerDS.ResourcesRow InternalFindResource(Guid resourceID, Guid libraryID, int version)
        {
            return m_dataSet.Resources.SingleOrDefault(
                row => ((row.ResourceID == resourceID)
                && ((libraryID == Guid.Empty) || (row.LibraryID == libraryID))
                && ((0 > version) || (row.ResourceVersion == version)))
                );
        }

        protected ResourceManagerDS.LibrariesRow RegisterLibrary(IResourceLibrary lib)
        {
            // These two ArgumentExceptions are what AddLibrary turns into
            // InvalidLibraryIdentityException.
            if (Guid.Empty == lib.LibraryID)
            {
                throw new ArgumentException("Invalid library ID.");
            }
            if (string.IsNullOrEmpty(lib.LibraryName))
            {
                throw new ArgumentException("Invalid library name.");
            }

            // A library is visible unless it implements IResourceBrowserExtensions and reports
            // otherwise; hidden libraries are left out of LibraryView.
            var visible = true;
            if (lib is IResourceBrowserExtensions)
            {
                visible = (lib as IResourceBrowserExtensions).IsVisible;
            }
            // The accessor is stored in the row so the deletion handler and RemoveInvalidLibraries
            // can reach it; the read-only flag is captured at registration time.
            return m_dataSet.Libraries.AddLibrariesRow(lib.LibraryID,
                                                       lib.LibraryName,
                                                       lib.ResourceAccessor.IsReadOnly,
                                                       lib.ResourceAccessor, visible);
        }

        protected ResourceManagerDS.ResourcesRow RegisterResource(IResource resource, ResourceManagerDS.LibrariesRow libRow)
		{
		    // The resource object itself is stored in the row; Resources, ResourceView and
		    // FindResource read it back from ResourceObject.
		    return m_dataSet.Resources.AddResourcesRow(resource.ResourceID, libRow, resource.ResourceName, resource.ResourceVersion, resource);
		}
		#endregion

        #region Abstract
        /// <summary>
        /// Compared against Path.GetExtension, which includes the leading dot, so the value needs
        /// the dot too; the match ignores case.
        /// </summary>
        protected abstract string ResourceExtension { get; }
        /// <summary>
        /// Namespace URI of the library catalog schema, bound to the prefix lib when the catalog is
        /// read.
        /// </summary>
        protected abstract string ResourceLibraryXsdUri { get; }
        protected abstract string ResourceLibraryXsdFileName { get; }
        /// <summary>
        /// Called by SaveResource inside its try block with the resolved library and its registered
        /// row.
        /// </summary>
        protected abstract void SaveResourceImpl(IResourceDescriptor resource, IResourceLibrary resourceLibrary, ResourceManagerDS.LibrariesRow libRow);
        /// <summary>
        /// Loads one resource file during AddLibraryImpl; any exception is swallowed there and the
        /// file is skipped.
        /// </summary>
        protected abstract Resource LoadResourceImpl(IResourceLibrary library, string resourceUrl);
        #endregion

        #region Virtual
        protected virtual string ResourceLibraryFileName => kCatalogName;

		protected virtual IResourceLibrary AddLibraryImpl(IResourceLibrary resourceLibrary)
		{
			// The library built from the catalog may differ from the argument; it is the one that
			// gets registered and returned.
			var resLib = ReadLibraryInfo(resourceLibrary);

            var libRow = RegisterLibrary(resLib);

            // Only entries whose extension matches ResourceExtension are loaded. For example, with
            // extension ".res", "a.RES" loads and "a.txt" is skipped.
            foreach (var res in resLib.ResourceAccessor.EnumerateResources()
                .Where(s => (string.Compare(Path.GetExtension(s), ResourceExtension, ignoreCase: true) == 0)))
            {
                try
                {
                    // A file that fails to load is left out, but the library itself is still
                    // added.
                    RegisterResource(LoadResourceImpl(resLib, res), libRow);
                }
                catch (Exception)
                {
                    // skip    
				}
            }
			return resLib;
        }

		protected virtual IResourceLibrary ReadLibraryInfo(IResourceLibrary resourceLibrary)
		{
			// Without a catalog file the library is used as given.
			if (!resourceLibrary.ResourceAccessor.ContainsResource(ResourceLibraryFileName))
			{
				return resourceLibrary;
			}
			using (var stream = resourceLibrary.ResourceAccessor.OpenResourceForReading(ResourceLibraryFileName))
			{
				var readerSettings = new XmlReaderSettings();
				// The catalog is validated against the common type schemas and the library schema
				// while it is read.
				AddLibrarySchemas(readerSettings.Schemas);
				readerSettings.ValidationType = ValidationType.Schema;

				var xml = XmlFactory.Read(stream, readerSettings);
				var nsMgr = new XmlNamespaceManager(xml.NameTable);
				// Binds the lib prefix to the catalog namespace in the namespace manager passed to
				// ResourceLibrary.Create.
				nsMgr.AddNamespace("lib", ResourceLibraryXsdUri);
				return ResourceLibrary.Create(resourceLibrary.ResourceAccessor, xml, nsMgr);
			}
		}

		protected virtual void AddLibrarySchemas(System.Xml.Schema.XmlSchemaSet schemaSet)
		{
			// Registers three versions of the shared common types schema plus the subclass library
			// schema, each resolved to a file path through XsdPathResolver.
			schemaSet.Add(XmlConstants.kXmlCommonTypes11Uri, XsdPathResolver.Current.GetXsdPath(XmlConstants.kXsdCommonTypes11FileName));
			schemaSet.Add(XmlConstants.kXmlCommonTypes2022Uri, XsdPathResolver.Current.GetXsdPath(XmlConstants.kXsdCommonTypes2022FileName));
			schemaSet.Add(XmlConstants.kXmlCommonTypes2023Uri, XsdPathResolver.Current.GetXsdPath(XmlConstants.kXsdCommonTypes2023FileName));
			schemaSet.Add(ResourceLibraryXsdUri, XsdPathResolver.Current.GetXsdPath(ResourceLibraryXsdFileName));
		}
		#endregion

		#region Private Methods/Operators
		/// <summary>
		/// Cached event args, one per notified property, reused by the Raise methods for every
		/// event.
		/// </summary>
		private static readonly PropertyChangedEventArgs kResourcesChangedArgs = PropertyExtensions.CreateEventArgs<ResourceBrowser>((m) => m.Resources);
        private static readonly PropertyChangedEventArgs kLibrariesChangedArgs = PropertyExtensions.CreateEventArgs<ResourceBrowser>((m) => m.Libraries);
        private static readonly PropertyChangedEventArgs kLibraryFilterChangedArgs = PropertyExtensions.CreateEventArgs<ResourceBrowser>((m) => m.LibraryFilter);
        private static readonly PropertyChangedEventArgs kSearchFilterChangedArgs = PropertyExtensions.CreateEventArgs<ResourceBrowser>((m) => m.SearchFilter);
        private static readonly PropertyChangedEventArgs kResourceViewChangedArgs = PropertyExtensions.CreateEventArgs<ResourceBrowser>((m) => m.ResourceView);
        private static readonly PropertyChangedEventArgs kLibraryViewChangedArgs = PropertyExtensions.CreateEventArgs<ResourceBrowser>((m) => m.LibraryView);

		private IEnumerable<IResource> FilterResources()
        {
            // With no resource rows the view is null rather than empty, so consumers of
            // ResourceView must handle null.
            if (m_dataSet.Resources.Rows.Count == 0)
            {
                return null;
            }

            // Builds a flag value from the active filters so one switch can pick the combination.
            FilterFlags filterFlags = FilterFlags.None;
            if (m_libraryFilter.Count != 0)
            {
                filterFlags |= FilterFlags.Library;
            }
            if (string.IsNullOrEmpty(m_searchFilter) == false)
            {
                filterFlags |= FilterFlags.Search;
            }
            // Resources that implement IResourceBrowserExtensions with IsVisible false are hidden
            // in every branch.
            var resources = m_dataSet.Resources.Where((row) => (row.ResourceObject is IResourceBrowserExtensions) ? (row.ResourceObject as IResourceBrowserExtensions).IsVisible: true)
                                               .Select((row) => row.ResourceObject as IResource);
            // The returned queries are lazy, so the filter fields are read when the result is
            // enumerated, not when ResourceView is read.
            switch (filterFlags) 
            { 
                case FilterFlags.Library:
				// Resources whose library ID is listed in LibraryFilter are left out.
				return resources.Where((r) => !m_libraryFilter.Contains(r.LibraryID));
                case FilterFlags.Search:
                // Case-insensitive prefix match in the current thread culture; for example, filter
                // "ab" keeps "Abc" and drops "xab".
                return resources.Where((r) => r.ResourceName.StartsWith(m_searchFilter, ignoreCase: true, culture: System.Threading.Thread.CurrentThread.CurrentCulture
					));
                case FilterFlags.All:
                // Both conditions must hold: the library is not listed and the name starts with
                // the search text.
                return resources.Where((r) => (!m_libraryFilter.Contains(r.LibraryID)
                    && r.ResourceName.StartsWith(m_searchFilter, ignoreCase: true, culture: System.Threading.Thread.CurrentThread.CurrentCulture
					)));
                default:
                // With no active filter, every visible resource is returned.
                return resources;
            }
        }

        private IEnumerable<SelectableResourceLibrary> FilterLibraries()
        {
            // Hidden libraries are omitted; each item is given its row together with the shared
            // LibraryFilter collection.
            return m_dataSet.Libraries.Where(lib => lib.IsVisible == true)
                                      .Select((lib) => new SelectableResourceLibrary(lib, m_libraryFilter));
        }

		private void OnLibrariesDeleting(object sender, DataRowChangeEventArgs e)
        {
            var libRow = (ResourceManagerDS.LibrariesRow) e.Row;
            // Clearing through the property raises DefaultStorageLibraryChanged when the deleted
            // library was the save target.
            if ((m_storageLibrary != null) && (m_storageLibrary.LibraryID == libRow.LibraryID))
            {
                DefaultStorageLibrary = null;
            }
            // Commits and disposes the accessor, discarding any error so the row deletion
            // proceeds.
            SafeDisposeResourceAccessor(libRow.ResourceAccessor as IResourceAccessor);
        }

        private void OnLibraryFilterChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaiseFilterChanged(FilterFlags.Library);
        }
        #endregion
        #region Protected Methods/Operators
        protected void RaiseResourcesChanged()
        {
            // Both collection raise methods do nothing without subscribers; each resource change
            // also announces ResourceView.
            if (PropertyChanged == null)
            {
                return;
            }
            PropertyChanged(this, kResourcesChangedArgs);
            PropertyChanged(this, kResourceViewChangedArgs);
        }

        /// <summary>
        /// Invokes the <see cref="PropertyChanged"/> event with  a <see cref = "PropertyChangedEventArgs">PropertyChangedEventArgs</see>
        /// that specifies that the <see cref="ResourceView"/> and Libraries properties have changed.
        /// Call when the collection <see cref="Libraries"/> has changed,
        /// </summary>
        protected void RaiseLibrariesChanged()
        {
            if (PropertyChanged == null)
            {
                return;
            }
            PropertyChanged(this, kLibrariesChangedArgs);
            PropertyChanged(this, kLibraryViewChangedArgs);
            PropertyChanged(this, kResourceViewChangedArgs);
        }

        protected void RaiseFilterChanged(FilterFlags flags)
        {
            if (PropertyChanged == null)
            {
                return;
            }
            // Only the filter property that changed is announced, but ResourceView is always
            // announced because either filter changes its contents.
            if ((flags & FilterFlags.Library) != FilterFlags.None)
            {
                PropertyChanged(this, kLibraryFilterChangedArgs);
            }
            if ((flags & FilterFlags.Search) != FilterFlags.None)
            {
                PropertyChanged(this, kSearchFilterChangedArgs);
            }

            PropertyChanged(this, kResourceViewChangedArgs);
        }

        protected void AcceptLibraryChanges()
        {
            // Commits both tables, then notifies both the library and the resource properties.
            m_dataSet.Resources.AcceptChanges();
            m_dataSet.Libraries.AcceptChanges();
            RaiseLibrariesChanged();
            RaiseResourcesChanged();
        }

        protected void RejectLibraryChanges() 
        { 
            // Attention - Reject changes here might affect other transactions!
            m_dataSet.Resources.RejectChanges();
            m_dataSet.Libraries.RejectChanges();
        }

        protected void AcceptResourceChanges()
        {
            m_dataSet.Resources.AcceptChanges();
            RaiseResourcesChanged();
        }

        protected void RejectResourceChanges()
        {
            // Attention - Reject changes here might affect other transactions!
            m_dataSet.Resources.RejectChanges();
        }

        protected override void Dispose(bool disposing)
        {
            // Deleting every library routes each accessor through OnLibrariesDeleting, so pending
            // writes are committed before the data set is disposed.
            if (disposing)
            {
				RemoveAllLibraries();
                m_dataSet.Dispose();
            }
        }

        /// <summary>
        /// Dispose if possible
        /// </summary>
        /// <param name="accessor">Resource accessor to dispose</param>
        protected void DisposeResourceAccessor(IResourceAccessor accessor)
        {
            if (accessor == null)
            {
                return;
            }
            // write first
            if (accessor.Exists() && !accessor.IsReadOnly && accessor.Modified)
            {
                accessor.CommitChanges();
            }

            // Accessors that are not IDisposable are only committed.
            var disposable = accessor as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }

        protected void SafeDisposeResourceAccessor(IResourceAccessor accessor)
        {
            try
            {
                // Errors from committing or disposing are discarded, so a failing accessor never
                // stops a row deletion.
                DisposeResourceAccessor(accessor);
            }
            catch (Exception)
            {
                // skip 
            }
        }
        #endregion
        #region Private Fields
        /// <summary>
        /// Holds the Libraries and Resources tables; each public operation edits them and then
        /// accepts or rejects the pending changes.
        /// </summary>
        private readonly ResourceManagerDS m_dataSet = new ResourceManagerDS();
        /// <summary>
        /// IDs of libraries whose resources are hidden from ResourceView; changes are announced
        /// through OnLibraryFilterChanged.
        /// </summary>
        private readonly ObservableCollection<Guid> m_libraryFilter = new ObservableCollection<Guid>();
        /// <summary>
        /// Always either null or a library found by ID in this browser that was writable at the
        /// time it was set.
        /// </summary>
        private IResourceLibrary m_storageLibrary;
        /// <summary>
        /// Null, empty or trimmed text, as produced by the SearchFilter setter.
        /// </summary>
        private string m_searchFilter;
        #endregion
	}
}
