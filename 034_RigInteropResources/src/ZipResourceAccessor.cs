using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Rig.Interop.Core;
using Rig.Interop.Core.Resources;
using Renletec.Common.Utility;

namespace Rig.Interop.Resources
{
	/// <summary>Implements a resource accessor based on System.IO.Compression.ZipFile</summary>
	public class ZipResourceAccessor
		: InteropObject
		, IResourceAccessor
	{
		[Flags]
		private enum State
		{
			None = 0,
			ReadOnly = 1 << 0,
			Modified = 1 << 1
		}

		private readonly ZipArchive m_zipFile;
		private readonly string m_name;

		private State m_flags;

		/// <summary>Initializes a new instance of the <see cref="T:ZipResourceAccessor"/> class.</summary>
		/// <param name="stream">The <see cref="Stream"/> containing the ZIP file.</param>
		/// <param name="readOnly">If <b>true</b>, the resource accessor cannot modify the resource library.</param>
		/// <param name="leaveOpened">If <b>true</b>, the stream is left open after the ZipArchive and the object are disposed; otherwise, if <b>false</b>, the stream will be closed when the ZipArchive is disposed.</param>
		private ZipResourceAccessor( Stream stream, bool readOnly, bool leaveOpened )
		{
			// ZipArchiveMode.Update needs a stream that is readable, writable and seekable; Read
			// mode only needs a readable one.
			m_zipFile = new ZipArchive(
				stream,
				readOnly ? ZipArchiveMode.Read : ZipArchiveMode.Update,
				leaveOpened
			);

			m_flags = readOnly ? State.ReadOnly : State.None;
		}

		/// <summary>
		/// The caller owns the stream and must dispose it. m_name stays null, so LocationUri is
		/// null and Exists returns true. leaveOpen true opens the package read-only, false opens it
		/// for update; the stream is left open either way, because the callers go on using it.
		/// </summary>
		public ZipResourceAccessor( Stream stream, bool leaveOpen )
			: this( stream, leaveOpen, true )
		{
		}

		/// <summary>Initializes a new instance of the <see cref="T:ZipResourceAccessor"/> class.</summary>
		/// <param name="filePath">Path to the ZIP file.</param>
		/// <param name="readOnly">If <b>true</b>, the resource accessor cannot modify the resource library.</param>
		public ZipResourceAccessor( string filePath, bool readOnly )
			: this(
				new FileStream( filePath, FileMode.Open, readOnly ? FileAccess.Read : FileAccess.ReadWrite ),
				readOnly,
				false
			)
		{
			m_name = filePath;
		}

		/// <summary>Gets whether the library descriptor is intended for read-only mode.</summary>
		public bool IsReadOnly
		{
			get
			{
				return m_zipFile.Mode == ZipArchiveMode.Read;
			}
		}

		/// <summary>Gets the ResourceLibrary location type.</summary>
		public ResourceLocationType LocationType
		{
			get { return ResourceLocationType.COMPACT; }
		}

		/// <summary>Gets the resource accesor location URI.</summary>
		public string LocationUri
		{
			get { return m_name; }
		}

		/// <summary>
		/// Gets whether the library descriptor has been modified since loaded.
		/// </summary>
		public bool Modified
		{
			get
			{
				return ( m_flags & State.Modified ) != State.None;
			}
		}

		/// <summary>Determines whether the specified entry exists in the resource archive.</summary>
		/// <param name="resourceUri">The asset sub path whithin the resource archive.</param>
		public bool ContainsResource( string resourceUri )
		{
			return m_zipFile.GetEntry( resourceUri.NormalizeZipPath() ) != null;
		}

		/// <summary>Read a resource from the library.</summary>
		/// <param name="resourceUri">The resource uri.</param>
		/// <param name="stream">The stream to read the resource from.</param>
		/// <remarks>The stream position is preserved</remarks>
		public void ReadResource( string resourceUri, Stream stream )
		{
			// The caller's stream position is restored when the scope ends.
			using( new ScopedStreamState( stream ) )
				m_zipFile.Extract( resourceUri, stream );
		}

		/// <summary>Write a resource to the library.</summary>
		/// <param name="resourceUri">The resource uri.</param>
		/// <param name="stream">The stream to write the resource to.</param>
		public void WriteResource( string resourceUri, Stream stream )
		{
			if( IsReadOnly )
				throw new InvalidOperationException( "Resource accessor is read-only" );

			// The old entry is deleted first so the archive holds one entry per name instead of a
			// duplicate.
			DeleteResource( resourceUri );
			m_zipFile.AddFile( resourceUri, stream );

			// The modified flag is set even when no entry existed before.
			m_flags |= State.Modified;
		}

		/// <summary>Delete a resource from the library.</summary>
		/// <param name="resourceUri">The resource uri.</param>
		public void DeleteResource( string resourceUri )
		{
			if( IsReadOnly )
				throw new InvalidOperationException( "Resource accessor is read-only" );

			ZipArchiveEntry entry = m_zipFile.GetEntry( resourceUri.NormalizeZipPath() );
			if( entry != null )
				entry.Delete();

			// The flag is set even when there was nothing to delete.
			m_flags |= State.Modified;
		}

		/// <summary>Enumerates all resources within the library.</summary>
		/// <returns>The resurce URIs contained in the library.</returns>
		public IEnumerable<string> EnumerateResources()
		{
			// Names are reported with backslashes; for example, "tex/a.png" becomes "tex\a.png".
			return m_zipFile.Entries.Select( e => e.FullName.Replace( '/', '\\' ) );
		}

		/// <summary>Test if the resource library may be used.</summary>
		public bool Exists()
		{
			// A stream-backed accessor has no path and is always treated as existing.
			if( String.IsNullOrEmpty( m_name ) )
				return true;

			return File.Exists( m_name );
		}

		/// <summary>Commit pending changes to the library.</summary>
		public void CommitChanges()
		{
			if( IsReadOnly )
				throw new InvalidOperationException( "Resource accessor is read-only" );

			// Only the flag is cleared. ZipArchive in Update mode writes its contents to the
			// stream when it is disposed.
			m_flags &= ~State.Modified;
		}

		/// <summary>Open a resource stream for reading.</summary>
		/// <param name="resourceUri">The resource URI.</param>
		/// <returns>The resource stream.</returns>
		public Stream OpenResourceForReading( string resourceUri )
		{
			// The whole entry is copied into memory. The caller owns the returned stream, and it
			// is rewound so reading starts at the beginning.
			Stream result = new MemoryStream();
			m_zipFile.Extract( resourceUri, result );
			result.Position = 0;
			return result;
		}

		protected override void Dispose( bool disposing )
		{
			// On the finalizer path the archive is left alone, since it is a managed object.
			if( !disposing )
				return;

			// The archive closes the underlying stream only when leaveOpened was false.
			m_zipFile.Dispose();
		}
	}
}
