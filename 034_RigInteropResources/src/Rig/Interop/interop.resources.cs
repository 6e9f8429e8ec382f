/*
 * Managed wrappers for native resource objects reached through COM. Identity (resource ID, library
 * ID, name and version) is read from the object's INativeResourceDescriptor interface, and
 * properties are read through a PropertyManager. A wrapper counts as bound only while both the
 * base binding and the descriptor interface are present. While it is unbound, the identity getters
 * return empty or zero defaults. The generic subclass limits binding to one COM interface type and
 * runs caller delegates against the bound pointer.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using Rig.Interop.Com;
using Rig.Interop.Core;
using Rig.Interop.Core.Resources;
using Renletec.Common.Utility;

namespace Rig.Interop
{
	public abstract class RigResourceInstanceBase : RigObject, IResourceDescriptor, IEquatable<IResourceDescriptor>, IEquatable<RigResourceInstanceBase>
	{
		private INativeResourceDescriptor	m_descriptor;

		protected RigResourceInstanceBase()
		{
			this.NamingMode = ResourceNamingMode.ResourceName;
		}

		public RigResourceInstanceBase(IObject comObject) : base(comObject)
		{
			// The as cast yields null for an object that lacks the descriptor interface, and
			// IsBound then reports false. The IPropertyManager cast on the next line throws
			// InvalidCastException instead.
			m_descriptor = comObject as Rig.Interop.Com.INativeResourceDescriptor;
			this.Properties = new PropertyManager((IPropertyManager)comObject);
			this.NamingMode = ResourceNamingMode.ResourceName;
		}

		public RigResourceInstanceBase(IObject comObject, bool controlLifetime) : base(comObject, controlLifetime)
		{
			m_descriptor = comObject as Rig.Interop.Com.INativeResourceDescriptor;
			this.Properties = new PropertyManager((IPropertyManager)comObject);
			this.NamingMode = ResourceNamingMode.ResourceName;
		}

		public PropertyManager Properties
		{
			get;
			private set;
		}

		public virtual Guid ResourceID
		{
			get
			{
				if(this.IsBound == false || m_descriptor == null)
				{
					return Guid.Empty;
				}
				// The native getter returns a pointer to a GUID, and PtrToStructure copies it into
				// a managed Guid.
				return (Guid) Marshal.PtrToStructure( m_descriptor.getResourceID(), typeof(Guid) );
			}
		}

		public virtual Guid LibraryID
		{
			get
			{
				if(this.IsBound == false || m_descriptor == null)
				{
					return Guid.Empty;
				}
				return (Guid) Marshal.PtrToStructure( m_descriptor.getLibraryID(), typeof(Guid) );						
			}
		}

		public virtual string ResourceName
		{
			get
			{
				if(this.IsBound == false || m_descriptor == null)
				{
					return String.Empty;
				}
				// The name is read from native memory as a null-terminated UTF-16 string.
				return Marshal.PtrToStringUni( m_descriptor.getResourceName() );		
			}
		}

		public virtual int ResourceVersion
		{
			get
			{
				if(this.IsBound == false || m_descriptor == null)
				{
					return 0;
				}
				return m_descriptor.getResourceVersion();		
			}
		}

		public ResourceNamingMode NamingMode
		{
			get;
			set;
		}

		public bool Equals(IResourceDescriptor other)
		{
			if(other == null)
				return false;
			return this.ResourceID == other.ResourceID && this.LibraryID == other.LibraryID;
		}
		
        public bool Equals(RigResourceInstanceBase other)
        {
            // Two wrappers compare by RigObject equality, not by their IDs.
            return base.Equals(other);
        }

		public override bool Equals(object obj)
		{
			RigResourceInstanceBase instanceBase = obj as RigResourceInstanceBase;
			if(instanceBase != null)
				return Equals(instanceBase);
			// Any other descriptor falls back to matching both the resource ID and the library ID.
			return Equals(obj as IResourceDescriptor);
		}
		
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override void Bind(IObject comObject, bool controlLifetime)
		{
			base.Bind(comObject, controlLifetime);

			// The descriptor and property interfaces are picked up only when the base binding
			// succeeds.
			if(base.IsBound == false)
				return;

			m_descriptor = comObject as INativeResourceDescriptor;
			this.Properties = new PropertyManager((IPropertyManager)comObject);
		}

		public override void Unbind()
		{
			// The property manager and the descriptor are released before base.Unbind, so neither
			// outlives the base binding.
			if(this.Properties != null)
			{
				this.Properties.Dispose();
				this.Properties = null;
			}

			m_descriptor = null;

			base.Unbind();
		}

		public override bool IsBound
		{
			get
			{
				// A COM object without the descriptor interface counts as unbound even when the
				// base binding holds.
				return base.IsBound && m_descriptor != null;
			}
		}
	}

	public abstract class RigResourceInstanceBase<T> : RigResourceInstanceBase where T : Core.IObject
	{
		public RigResourceInstanceBase(T comObject) : base(comObject)
		{}

		public RigResourceInstanceBase(T comObject, bool controlLifetime) : base(comObject, controlLifetime)
		{}

		public override void Bind(IObject comObject, bool controlLifetime)
		{
			// Binding to an object of any other type throws before base.Bind runs.
			if(comObject is T == false)
				throw new InvalidCastException("invalid type");

			base.Bind(comObject, controlLifetime);
		}

		public void ExecuteInstanceAction(Action<T> action)
		{
			// An unbound instance skips the action without any error. ExecuteInstanceFunction
			// instead returns default(U), for example null or 0.
			if(this.IsBound == false)
				return; 
			action((T)this.ComPointer);
		}

		public U ExecuteInstanceFunction<U>(Func<T, U> func)
		{
			if(this.IsBound == false)
				return default(U); 
			return func((T)this.ComPointer);
		}
	}

}
