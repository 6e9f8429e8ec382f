/*
 * Presents an inner stream of type T as a BLToolkit editable member. Reads, seeks and position
 * changes pass straight through, while every Write and SetLength sets the dirty flag and raises
 * property changed on a parent EntityBase recorded by SetParent. The Value getter returns the
 * wrapper itself, and its setter replaces the content with a full copy of another stream.
 * AcceptChanges and RejectChanges both only clear the flag and keep the content.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;

using BLToolkit.EditableObjects;
using BLToolkit.TypeBuilder;

namespace Renletec.DAL.EditableObjects
{

	public class EditableStream<T> : Stream, IEditable, IMemberwiseEditable, ISetParent
		where T : Stream, new()
	{
		private Stream m_stream;

		private bool m_isDirty;

		private object m_parent;
		private PropertyInfo m_propertyInfo;

		///----------------------------------------------------------------------
		public EditableStream()
		{
			m_stream = new T();
		}

		///----------------------------------------------------------------------
		public EditableStream(T value)
		{
			// A supplied stream is used as is, not copied, so writes made through the caller's own
			// reference bypass dirty tracking; a null value falls back to a new T.
			m_stream = value ?? new T();
		}

		///----------------------------------------------------------------------
		[GetValue, SetValue]
		public Stream Value
		{
			get { return this; }
			set
			{
				// This marks the stream dirty and notifies the parent even when value is null, so
				// assigning null leaves the stream empty.
				SetLength(0);
				if (value == null) return;

				// The source must support Position and Seek. It is copied from its start and then
				// put back, so a 100-byte source at position 10 is copied whole and left at 10.
				var savedPosition = value.Position;
				value.Seek(0, SeekOrigin.Begin);
				// The copy writes to the inner stream directly, so it raises no further
				// notifications. It advances the inner position past the copied bytes and nothing
				// rewinds it, so callers must seek before reading.
				value.CopyTo(m_stream);
				value.Seek(savedPosition, SeekOrigin.Begin);
			}
		}

		///----------------------------------------------------------------------
		public override bool CanRead => m_stream.CanRead;

		public override bool CanSeek => m_stream.CanSeek;

		public override bool CanWrite => m_stream.CanWrite;

		public override long Length => m_stream.Length;

		public override long Position
		{
			// Position and timeout changes go straight to the inner stream and do not mark it
			// dirty.
			get { return m_stream.Position; }
			set { m_stream.Position = value; }
		}

		public override int WriteTimeout
		{
			get { return m_stream.WriteTimeout; }
			set { m_stream.WriteTimeout = value; }
		}

		public override int ReadTimeout
		{
			get { return m_stream.ReadTimeout; }
			set { m_stream.ReadTimeout = value; }
		}

		public override void Flush()
		{
			m_stream.Flush();
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			return m_stream.Read(buffer, offset, count);
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			return m_stream.Seek(offset, origin);
		}

		public override void SetLength(long value)
		{
			m_stream.SetLength(value);
			m_isDirty = true;
			NotifyParentPropertyChanged();
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			m_stream.Write(buffer, offset, count);
			// Every call, even one with count 0, sets the flag and notifies the parent.
			m_isDirty = true;
			NotifyParentPropertyChanged();
		}

		///----------------------------------------------------------------------
		public void AcceptChanges()
		{
			m_isDirty = false;
		}

		///----------------------------------------------------------------------
		public bool IsDirty { get { return m_isDirty; } }

		///----------------------------------------------------------------------
		public void RejectChanges()
		{
			m_isDirty = false;
		}

		///----------------------------------------------------------------------
		public bool AcceptMemberChanges(PropertyInfo propertyInfo, string memberName)
		{
			if (memberName != propertyInfo.Name) return false;

			AcceptChanges();
			return true;
		}

		///----------------------------------------------------------------------
		public void GetDirtyMembers(PropertyInfo propertyInfo, ArrayList list)
		{
			if (m_isDirty)
			{
				list.Add(propertyInfo);
			}
		}

		///----------------------------------------------------------------------
		public bool IsDirtyMember(PropertyInfo propertyInfo, string memberName, ref bool isDirty)
		{
			if (memberName != propertyInfo.Name) return false;

			isDirty = m_isDirty;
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
	}
}
