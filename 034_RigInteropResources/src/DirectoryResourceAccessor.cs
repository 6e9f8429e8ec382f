/*
 * Stores resources as loose files under a root folder, with each resource path mapping to a file
 * below that root. Every path-taking operation goes through GetRootedPath, which resolves the
 * combined path and rejects anything that lands outside the root. Reads and writes then open that
 * file through OpenFileResource. The accessor keeps no pending state: Modified always returns
 * false and CommitChanges does nothing, because each write goes straight to disk.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Rig.Interop.Core.Resources;
using Renletec.Common.Utility;

namespace Rig.Interop.Resources
{
	public class DirectoryResourceAccessor : IResourceAccessor
	{
		private string			m_rootFolder;
		private bool			m_readOnly;

		public DirectoryResourceAccessor(string rootFolder, bool readOnly)
		{
			m_rootFolder = rootFolder.Canonicalize(true);
			m_readOnly = readOnly;

			// A read-only accessor must point at an existing folder, while a writable one creates
			// the folder when it is missing.
			if(m_readOnly)
			{
				if(Directory.Exists(m_rootFolder) == false)
					throw new ArgumentException("Root folder does not exist");
			}
			else if(Directory.Exists(m_rootFolder) == false)
			{
				Directory.CreateDirectory(m_rootFolder);
			}
		}

		public bool IsReadOnly
		{
			get 
			{
				return m_readOnly;
			}
		}
		
		public ResourceLocationType LocationType
		{
			get
			{
				return ResourceLocationType.LooseFile;
			}
		}

		public string LocationUri
		{
			get
			{
				return m_rootFolder;
			}
		}

		public bool Modified
		{
			get
			{
				return false;
			}
		}

		public bool ContainsResource(string resourcePath)
		{
			return File.Exists(GetRootedPath(resourcePath));
		}

		public void ReadResource(string resourcePath, Stream stream)
		{
			using( FileStream fstream = this.OpenFileResource(resourcePath, true) )
			{
				// save original position and read from start
				long originalPos = stream.CanSeek ? stream.Position : 0;
				// Bytes land at the target stream's current position. For a seekable stream the
				// position is then moved back, so the caller reads the copied data from where it
				// started.
				fstream.CopyTo(stream);
				// restore old position
				if(stream.CanSeek)
					stream.Position = originalPos;
			}
		}

		public void WriteResource(string resourcePath, Stream stream)
		{
			if(IsReadOnly) 
				throw new InvalidOperationException("Resource accessor is read-only");

			// FileMode.Create truncates an existing file, so the resource is replaced as a whole
			// rather than overwritten in place.
			using( FileStream fstream = this.OpenFileResource(resourcePath, false) )
			{
				// write to start of file
				stream.CopyTo(fstream);
			}
		}

		public void DeleteResource(string resourceUri)
		{
			if(this.IsReadOnly)
				throw new InvalidOperationException("Resource accessor is read-only");

			string fullPath = GetRootedPath(resourceUri);
			// Deleting a resource that does not exist does nothing.
			if(File.Exists(fullPath))
				File.Delete(fullPath);
		}

		public IEnumerable<string> EnumerateResources()
		{
			// The returned paths are relative to the root and include files in every subfolder.
			// Enumeration is lazy, so the folder is read only as the sequence is consumed.
			return Directory.EnumerateFiles(m_rootFolder, "*.*", SearchOption.AllDirectories).Select<string, string>( path => 
				m_rootFolder.MakeRelativePath(path) );
		}

		public bool Exists()
		{
			return Directory.Exists(m_rootFolder);
		}

		public void CommitChanges()
		{}

		public Stream OpenResourceForReading(string resourceUri)
		{
			// The caller owns the returned FileStream and must dispose it.
			return OpenFileResource(resourceUri, true);
		}


		private string GetRootedPath(string resourcePath)
		{
			string fullPath = Path.GetFullPath(m_rootFolder.Combine(resourcePath));
			string rootPath = Path.GetFullPath(m_rootFolder);
			// The trailing separator makes the prefix test match whole folder names. With root
			// C:\res, the path C:\resources\a.txt would otherwise pass the StartsWith check.
			if(rootPath.EndsWith(Path.DirectorySeparatorChar.ToString()) == false)
				rootPath += Path.DirectorySeparatorChar;
			// The comparison ignores case. A path such as ..\x that resolves above the root throws
			// ArgumentException here, before any file is touched.
			if(fullPath.StartsWith(rootPath, StringComparison.OrdinalIgnoreCase) == false)
				throw new ArgumentException("Resource path is outside of the root folder", "resourcePath");
			return fullPath;
		}


		private FileStream OpenFileResource(string resourcePath, bool openForReading)
		{
			string fullPath = GetRootedPath(resourcePath);
			if(openForReading)
			{
				if(File.Exists(fullPath) == false)
					throw new FileNotFoundException(resourcePath);
			}
			else // open for writing
			{
				// construct folder path and check existence
				string folder = Path.GetDirectoryName(fullPath);
				// Writing to a nested path such as sub\a.bin first creates the missing subfolders.
				if(Directory.Exists(folder) == false)
				{
					Directory.CreateDirectory(folder);
				}
			}

			return openForReading ? 
				new FileStream(fullPath, FileMode.Open, FileAccess.Read) : 
				new FileStream(fullPath, FileMode.Create, FileAccess.Write);
		}

	}
}
