/*
 * Loads resource libraries into a ResourceBrowser and records failures instead of throwing them.
 * Libraries can be loaded one at a time or found by scanning a folder for candidates. Each load
 * builds an accessor for the path: a ZipResourceAccessor for stream-embedded libraries, or a
 * DirectoryResourceAccessor otherwise. That accessor is wrapped in a ResourceLibrary and handed to
 * the browser. When the browser rejects a library's identity and no descriptor was given, a
 * ResolveLibraryIdentity handler can supply one and the load is retried. Every public load clears
 * the error list first, so Errors reflects only the latest call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Rig.Interop.Core.Resources;
using Renletec.Common.Utility;

namespace Rig.Interop.Resources
{
	/// <summary>
	/// Carries the descriptor that a ResolveLibraryIdentity handler fills in. It never holds null,
	/// because a null argument is replaced with an empty descriptor.
	/// </summary>
	public class LibraryLoaderEventArgs : EventArgs
	{
		#region constructor(s)

		public LibraryLoaderEventArgs()
		{
			m_descriptor = new ResourceLibraryDescriptor();
		}

		public LibraryLoaderEventArgs(ResourceLibraryDescriptor descriptor)
		{
			if(descriptor == null)
			{
				m_descriptor = new ResourceLibraryDescriptor();
				return;
			}
			m_descriptor = descriptor;
		}

		#endregion constructor(s)

		#region public prperties ********************************************************
		
		public ResourceLibraryDescriptor Descriptor
		{
			get
			{
				return m_descriptor;
			}
		}
		#endregion

		#region private fields **********************************************************
		
		private ResourceLibraryDescriptor	m_descriptor;

		#endregion

	}


	public class LibraryLoader
	{
		#region construction/destruction ************************************************
		public LibraryLoader()
		{}

		public LibraryLoader(ResourceBrowser browser)
		{
			m_browser = browser;
		}
		#endregion construction/destruction

		#region public properties *******************************************************

		public IEnumerable<Exception> Errors
		{
			get
			{
				return m_errorList;
			}
		}

		public bool HasErrors
		{
			get
			{
				return m_errorList.Count > 0;
			}
		}

		public ResourceBrowser Browser
		{
			get
			{
			 return m_browser; 
			}
			set
			{
				m_browser = value;
			}
		}


		#endregion properties

		#region public methods **********************************************************

		/// <summary>
		/// Passing no descriptor makes the load eligible for ResolveLibraryIdentity if the browser
		/// rejects the library's identity.
		/// </summary>
		public IResourceLibrary LoadLibrary(string path, ResourceLocationType locationType, bool readOnly = true)
		{
			return this.LoadLibrary(path,  locationType, null , readOnly);
		}

		public IResourceLibrary LoadLibrary(string path, ResourceLocationType locationType, ResourceLibraryDescriptor descriptor, bool readOnly = true)
		{
			if(m_browser == null)
				throw new InvalidOperationException("Browser not specified.");

			IResourceAccessor accessor = null;
			m_errorList.Clear();
			// On failure the accessor is disposed, the exception goes into Errors and null is
			// returned. Callers should check the null result or HasErrors.
			try
			{
				accessor = CreateAccessor(path, locationType, readOnly);
				return TryLoadLibrary(accessor, descriptor); 
			}
			catch(Exception exc)
			{
				DisposeAccessor(accessor);
				m_errorList.Add(exc);
			}
			return null;
		}

		/// <summary>
		/// Returns how many candidates were added. A failure on one candidate is recorded and the
		/// scan moves on to the next.
		/// </summary>
		public int LoadLibraries(string path, ResourceLocationType locationType, string searchPattern , bool readOnly = true, bool deepScan = false)
		{
			if(m_browser == null)
				throw new InvalidOperationException("Browser not specified.");

			m_errorList.Clear();
			
			// An empty or null pattern matches every entry.
			if(String.IsNullOrEmpty(searchPattern))
				searchPattern = "*.*";

			int count = 0;
			// The outer catch covers errors from enumerating the folder itself, such as a missing
			// path. Because enumeration is lazy this can happen partway through, and count then
			// holds the libraries already loaded.
			try
			{
				foreach(string lpath in CreateLibraryList(path, locationType, searchPattern, deepScan) )
				{
					IResourceAccessor accessor = null;
					try
					{
						accessor = CreateAccessor(lpath, locationType, readOnly);
						TryLoadLibrary(accessor, null);
						count++;
					}
					catch(Exception exc)
					{
						DisposeAccessor(accessor);
						m_errorList.Add(exc);
					}

				}
			}
			catch(Exception exc)
			{
				m_errorList.Add(exc);
			}
			return count;
		}

		/// <summary>
		/// On failure this call disposes the caller's accessor, just as it would dispose one
		/// created here.
		/// </summary>
		public IResourceLibrary LoadLibrary(IResourceAccessor accessor, ResourceLibraryDescriptor descriptor)
		{
			m_errorList.Clear();
			try
			{
				return TryLoadLibrary(accessor, descriptor);
			}
			catch(Exception exc)
			{
				DisposeAccessor(accessor);
				m_errorList.Add(exc);
			}
			return null;
		}

		public event EventHandler<LibraryLoaderEventArgs> ResolveLibraryIdentity;

		#endregion public methods

		#region private methods *********************************************************

		private IResourceLibrary TryLoadLibrary(IResourceAccessor accessor, ResourceLibraryDescriptor descriptor)
		{
			ResourceLibrary library = null;
			if(descriptor == null)
				library = ResourceLibrary.Create(accessor);
			else
				library = ResourceLibrary.Create(accessor, descriptor.LibraryID, descriptor.LibraryName);
			try
			{
				return m_browser.AddLibrary(library);
			}
			catch(InvalidLibraryIdentityException)
			{
				// A load that already used a descriptor is rethrown. This limits the retry to one:
				// the recursive call passes a non-null descriptor, so a second identity failure
				// propagates.
				if(descriptor != null)
					throw; 
				// Without a handler, the identity error reaches the public method's catch and is
				// recorded in Errors.
				if(this.ResolveLibraryIdentity == null)
					throw;
				LibraryLoaderEventArgs eventArgs = new LibraryLoaderEventArgs(descriptor);
				ResolveLibraryIdentity(this, eventArgs);
				return TryLoadLibrary(accessor,  eventArgs.Descriptor);
			}
			catch(LibraryAlreadyExistsException)
			{
				throw;
			}
		}



		private static IResourceAccessor CreateAccessor(string path, ResourceLocationType locationType, bool readOnly )
		{
			// The choice of accessor here must match CreateLibraryList, which returns files for
			// the embedded location type and folders for every other type.
			return  ResourceLocationType.EmbeddedInStream == locationType ? 
				new ZipResourceAccessor(path, readOnly) as IResourceAccessor : 
				new DirectoryResourceAccessor(path, readOnly);

		}

		private static void DisposeAccessor(IResourceAccessor accessor)
		{
			if(accessor == null)
				return;
			IDisposable dispose = accessor as IDisposable;
			if(dispose != null)
				dispose.Dispose();
		}

		private static IEnumerable<string> CreateLibraryList(string path, ResourceLocationType locationType, string searchPattern, bool deepScan)
		{
			// deepScan switches between scanning the top level only and scanning all subfolders.
			return ResourceLocationType.EmbeddedInStream == locationType ?
				Directory.EnumerateFiles(path, searchPattern, deepScan == true ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly ) :
				Directory.EnumerateDirectories(path, searchPattern, deepScan == true ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
		}

		#endregion

		#region private fields **********************************************************


		private ResourceBrowser													m_browser;
		/// <summary>
		/// Holds the exceptions from the most recent load call. Errors and HasErrors expose this
		/// list.
		/// </summary>
		private readonly List<Exception>	m_errorList = new List<Exception>();


		#endregion
	}
}
