/*
 * Wraps a DesignModel so that BLToolkit's editable-object interfaces can track it as one member of
 * a parent entity. The model is built lazily on the first read of Model. Building it reports
 * creation to a parent that implements ILazyInitPropertyHost, then attaches an ObjectObserver, on
 * which the constructor registered NotifyParentPropertyChanged under the IsDirty name. SetParent
 * must run before Model is first read, or the host never hears about the creation. Accept and
 * reject only clear the model's flag.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Threading.Tasks;

using BLToolkit.EditableObjects;
using BLToolkit.TypeBuilder;
using Rig.Interop;
using Renletec.Common.Utility;

namespace Renletec.DAL.EditableObjects
{
	public sealed class EditableDesignModel :
		IEditable,
		IMemberwiseEditable,
		ISetParent,
		IDisposable
	{
		/// <summary>
		/// Each Model assignment replaces this, and Dispose sets it to null; after that, Model and
		/// IsDirty must not be used.
		/// </summary>
		private Lazy<DesignModel> m_lazyModel;
		private ILazyInitPropertyHost m_lazyInitHost;

		private object m_parent;
		private PropertyInfo m_propertyInfo;

		private readonly ObjectObserver m_updater = new ObjectObserver();

		///----------------------------------------------------------------------
		public EditableDesignModel()
		{
			m_updater.Register(nameof(DesignModel.IsDirty), () => NotifyParentPropertyChanged());
			// The default factory means that a property that is never read never allocates a
			// model.
			m_lazyModel = new Lazy<DesignModel>(() => CreateNewModel());
		}

		///----------------------------------------------------------------------
		[GetValue, SetValue]
		public DesignModel Model
		{
			get { return m_lazyModel.Value; }
			set
			{
				// The old model stops being observed before it is replaced; the setter does not
				// dispose it.
				m_updater.Detach();
				if (m_lazyModel.IsValueCreated)
				{
					NotifyLazyHost(created: false);
				}
				// The value is attached only on the next read. A null value leaves IsModelCreated
				// false, so the dirty members then do nothing.
				m_lazyModel = new Lazy<DesignModel>(() => AttachModel(value));
			}
		}

		/// <summary>
		/// IsValueCreated is tested first so that this check never triggers creation.
		/// </summary>
		private bool IsModelCreated => m_lazyModel.IsValueCreated && m_lazyModel.Value != null;

		///----------------------------------------------------------------------
		public void AcceptChanges()
		{
			if (IsModelCreated) Model.IsDirty = false;
		}

		///----------------------------------------------------------------------
		public bool IsDirty
		{
			// A model with no data reports clean even when its own flag is set, so GetDirtyMembers
			// then skips it.
			get
			{
				if (!IsModelCreated) return false; // not touched so far
				if (!Model.HasData) return false;  // nothing to store
				return Model.IsDirty;
			}
		}

		///----------------------------------------------------------------------
		public void RejectChanges()
		{
			if (IsModelCreated) Model.IsDirty = false;
		}

		///----------------------------------------------------------------------
		public bool AcceptMemberChanges(PropertyInfo propertyInfo, string memberName)
		{
			// It acts only for the member this object stands for; false tells the caller the
			// member was not handled here.
			if (memberName != propertyInfo.Name) return false;

			AcceptChanges();
			return true;
		}

		///----------------------------------------------------------------------
		public void GetDirtyMembers(PropertyInfo propertyInfo, ArrayList list)
		{
			if (IsDirty)
			{
				list.Add(propertyInfo);
			}
		}

		///----------------------------------------------------------------------
		public bool IsDirtyMember(PropertyInfo propertyInfo, string memberName, ref bool isDirty)
		{
			if (memberName != propertyInfo.Name) return false;

			isDirty = IsDirty;
			return true;
		}

		///----------------------------------------------------------------------
		public bool RejectMemberChanges(PropertyInfo propertyInfo, string memberName)
		{
			if (memberName != propertyInfo.Name) return false;

			RejectChanges();
			return true;
		}

		///----------------------------------------------------------------------
		public void SetParent(object parent, PropertyInfo propertyInfo)
		{
			m_parent = parent;
			m_propertyInfo = propertyInfo;
			m_lazyInitHost = parent as ILazyInitPropertyHost;
		}

		///----------------------------------------------------------------------
		private void NotifyParentPropertyChanged()
		{ // tell the host entity that this property was changed
			if (m_parent is EntityBase entity && null != m_propertyInfo)
			{
				entity.RaisePropertyChanged(m_propertyInfo.Name);
			}
		}

		///----------------------------------------------------------------------
		private void NotifyLazyHost(bool created)
		{
			if (m_lazyInitHost == null) return;

			// The host is still called when no property info was set, with a null name.
			var propertyName = null == m_propertyInfo ? null : m_propertyInfo.Name;
			if (created)
			{
				m_lazyInitHost.PropertyObjectCreated(propertyName);
			}
			else
			{
				m_lazyInitHost.PropertyObjectDestroyed(propertyName);
			}
		}

		///----------------------------------------------------------------------
		private DesignModel CreateNewModel()
		{
			return AttachModel(new DesignModel());
		}

		///----------------------------------------------------------------------
		private DesignModel AttachModel(DesignModel model)
		{
			// This runs inside the Lazy factory, which by default executes once even under
			// concurrent reads. A null model is neither announced nor observed.
			if (model != null)
			{
				NotifyLazyHost(created: true);
				m_updater.Attach(model);
				// The task is not awaited, so AttachModel returns before UnconditionalUpdate
				// finishes, and the update runs on a thread-pool thread.
				Task.Run(() => m_updater.UnconditionalUpdate());
			}
			return model;
		}

		///----------------------------------------------------------------------
		#region IDisposable

		public void Dispose()
		{
			if (m_lazyModel != null)
			{
				// Only a created model is detached and disposed. Nulling the Lazy makes a second
				// Dispose skip this block.
				if (IsModelCreated)
				{
					m_updater.Detach();
					Model.Dispose();
				}
				m_lazyModel = null;
			}

			GC.SuppressFinalize(this);
		}

		#endregion

		///----------------------------------------------------------------------
	}
}
