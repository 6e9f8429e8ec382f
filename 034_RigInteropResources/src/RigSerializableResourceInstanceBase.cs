using System;
using Renletec.Common.Xml;
using Rig.Interop.Com;
using Rig.Interop.Core;
using Rig.Interop.Core.Resources;

namespace Rig.Interop.Resources
{
	/// <summary>Provides the basic implementation for the ability to serialize com's resources.</summary>
	public abstract class RigSerializableResourceInstanceBase
		: RigResourceInstanceBase
	{
		private INativeResourceDescriptorEditor m_comEditor;
		private INativeSerializableResource m_comSerializer;

		/// <remarks>Required for interop typeiniatialization</remarks>
		protected RigSerializableResourceInstanceBase()
		{
		}

		/// <summary>Initializes a new instance of the <see cref="RigSerializableResourceInstanceBase"/> class.</summary>
		/// <param name="comObject">The COM object.</param>
		public RigSerializableResourceInstanceBase( IObject comObject )
			: base( comObject )
		{
			// Each cast is null when the COM object lacks that interface. Editing and
			// serialization are separate capabilities.
			m_comEditor = comObject as INativeResourceDescriptorEditor;
			m_comSerializer = comObject as INativeSerializableResource;
		}

		/// <summary>Initializes a new instance of the <see cref="RigSerializableResourceInstanceBase"/> class.</summary>
		/// <param name="comObject">The COM object.</param>
		/// <param name="controlLifetime">If true, tries to control the COM object lifetime.</param>
		public RigSerializableResourceInstanceBase( IObject comObject, bool controlLifetime )
			: base( comObject, controlLifetime )
		{
			m_comEditor = comObject as INativeResourceDescriptorEditor;
			m_comSerializer = comObject as INativeSerializableResource;
		}

		/// <summary>Binds the instance to the specified COM object.</summary>
		/// <param name="comObject">The COM object.</param>
		/// <param name="controlLifetime">Whether to control COM object lifetime.</param>
		public override void Bind( IObject comObject, bool controlLifetime )
		{
			base.Bind( comObject, controlLifetime );

			// Cached interfaces are refreshed only when the base accepted the binding.
			if( base.IsBound )
			{
				m_comEditor = comObject as INativeResourceDescriptorEditor;
				m_comSerializer = comObject as INativeSerializableResource;
			}
		}

		/// <summary>Unbinds the instance from the COM object it was bound to.</summary>
		public override void Unbind()
		{
			// Cached interfaces are dropped before the base releases the COM object, so none
			// outlives the binding.
			m_comEditor = null;
			m_comSerializer = null;

			base.Unbind();
		}

		/// <summary>Gets a value indicating whether the object is bound to a valid COM object.</summary>
		public override bool IsBound
		{
			// A COM object that cannot serialize counts as unbound, even if the base holds it.
			get { return base.IsBound && m_comSerializer != null; }
		}

		/// <summary>Gets whether the descriptor of this material may be editable.</summary>
		public virtual bool IsDescriptorEditable
		{
			get
			{
				return m_comEditor != null;
			}
		}

		/// <summary>Gets or sets the resource library ID.</summary>
		public new Guid LibraryID
		{
			get { return base.LibraryID; }
			set
			{
				// Without an editor the assignment is silently ignored, and the getter keeps
				// returning the base value.
				if( m_comEditor != null ) 
					m_comEditor.setLibraryID( ref value );
			}
		}

		/// <summary>Gets or sets the resource ID.</summary>
		public new Guid ResourceID
		{
			get { return base.ResourceID; }
			set
			{
				if( m_comEditor != null ) 
					m_comEditor.setResourceID( ref value );
			}
		}

		/// <summary>Gets or sets the resource name.</summary>
		public new string ResourceName
		{
			get { return base.ResourceName; }
			set
			{
				if( m_comEditor != null )
					m_comEditor.setResourceName( value );
			}
		}

		/// <summary>Gets or sets the resource version number.</summary>
		public new int ResourceVersion
		{
			get { return base.ResourceVersion; }
			set
			{
				// The unchecked cast wraps negative numbers; for example, -1 is sent as
				// 4294967295.
				if( m_comEditor != null ) 
					m_comEditor.setResourceVersion( (uint) value );
			}
		}

		/// <summary>Reads the resource from the resource library.</summary>
		/// <param name="fileName">The file name.</param>
		/// <param name="accessor">The <see cref="IResourceAccessor"/>.</param>
		public void Read( string fileName, IResourceAccessor accessor )
		{
			if( accessor == null )
				throw new ArgumentNullException( "accessor" );

			// An empty name is rejected with the same exception as null.
			if( String.IsNullOrEmpty( fileName ) )
				throw new ArgumentNullException( "fileName" );

			// Call only while IsBound; the serializer is used here without its own check. A new
			// adaptor wraps the accessor on every call.
			m_comSerializer.readResource( fileName, new ComResourceAccessorAdaptor( accessor ) );
		}

		/// <summary>Write the resource to the resource library.</summary>
		/// <param name="fileName">The file name.</param>
		/// <param name="accessor">The <see cref="IResourceAccessor"/>.</param>
		public void Write( string fileName, IResourceAccessor accessor )
		{
			if( accessor == null )
				throw new ArgumentNullException( "accessor" );

			if( String.IsNullOrEmpty( fileName ) )
				throw new ArgumentNullException( "fileName" );

			m_comSerializer.writeResource( fileName, new ComResourceAccessorAdaptor( accessor ) );
		}
	}
}
