/*
 * Adapts Rig vector properties and vector collections of two, three and four components to WPF
 * value types. Each wrapper keeps the accessor interface cast from the given property, or null
 * when the property lacks it, and IsValid reports which case holds. Reads copy the native struct
 * at the pointer the accessor returns and convert it. Writes build the native struct from the .NET
 * value and pass it by reference together with Tag. The vec3 and vec4 wrappers implement the
 * generic interface twice, so one native value can be viewed as either of two .NET types.
 */
using Rig.Interop.Com;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Runtime.InteropServices;

namespace Rig.Interop
{
    /// <summary>
    /// Provides a helper class for easier access to a vec2 property.
    /// </summary>
    internal class ComVec2AccessorWrapper : ComAccessorWrapper, IComAccessorWrapper<Point>
    {
        /// <summary>
        /// Null when the property did not implement the interface, or after Unbind; Value then
        /// throws a NullReferenceException.
        /// </summary>
        private IVector2PropertyAccessor m_accessor;

        public ComVec2AccessorWrapper(IProperty property) 
        {
            // The as cast returns null instead of throwing, so a mismatched property still yields
            // a wrapper, only an invalid one.
            m_accessor = property as IVector2PropertyAccessor;
        }

        public Point Value
        {
            get 
            {
                // PtrToStructure copies the bytes at the returned pointer into a managed vec2, so
                // the Point returned is a snapshot that later native changes leave untouched.
                vec2 value = (vec2)Marshal.PtrToStructure(m_accessor.getValue(), typeof(vec2));
                return value.ToPoint();
            }

            set 
            {
                vec2 convertedValue = new vec2(value);
                // Passing by ref hands the native side the address of the local struct, and Tag
                // from the base class goes along with the write.
                m_accessor.setValue(ref convertedValue, Tag);
            }
        }

        public override bool IsValid
        {
            get { return m_accessor != null; }
        }

        public override void Unbind()
        {
            // After this IsValid is false, and the wrapper cannot reconnect, since only the
            // constructor assigns the accessor.
            m_accessor = null;
        }
    }

    /// <summary>
    /// Provides a helper class for easier access to a vec2 collection as a .NET list.
    /// </summary>
    internal class ComVec2CollectionAccessorWrapper : ComAccessorWrapper, IComCollectionAccessorWrapper<Point>
    {
        private IVector2CollectionAccessor m_accessor;

        public ComVec2CollectionAccessorWrapper(IProperty property)
        {
            m_accessor = property as IVector2CollectionAccessor;
        }

        public int Count
        {
            // Count forwards straight to the accessor; resizing also passes Tag, like element
            // writes.
            get { return m_accessor.getSize(); }
            set { m_accessor.setSize(value, Tag); }
        }

        public System.Windows.Point this[int index]
        {
            get
            {
                // The index goes to the accessor unchecked, so bounds handling is left to the
                // accessor.
                vec2 value = (vec2)Marshal.PtrToStructure(m_accessor.getValue(index), typeof(vec2));
                return value.ToPoint();
            }

            set
            {
                vec2 convertedValue = new vec2(value);
                m_accessor.setValue(index, ref convertedValue, Tag);
            }
        }

        /// <summary>
        /// IsValid checks only that the cast succeeded and Unbind has not run; it does not query
        /// the native property.
        /// </summary>
        public override bool IsValid
        {
            get { return m_accessor != null; }
        }

        public override void Unbind()
        {
            m_accessor = null;
        }
    }

    /// <summary>
    /// Provides a helper class for easier access to a vec3 property.
    /// </summary>
    internal class ComVec3AccessorWrapper : ComAccessorWrapper, IComAccessorWrapper<Vector3D>, IComAccessorWrapper<Point3D>
    {
        private IVector3PropertyAccessor m_accessor;

        public ComVec3AccessorWrapper(IProperty property)
        {
            m_accessor = property as IVector3PropertyAccessor;
        }

        /// <summary>
        /// Implemented explicitly, so callers choose the view by casting to
        /// IComAccessorWrapper&lt;Vector3D&gt; or IComAccessorWrapper&lt;Point3D&gt;; both views
        /// read and write the same vec3.
        /// </summary>
        Vector3D IComAccessorWrapper<Vector3D>.Value
        {
            get
            {
                vec3 value = (vec3)Marshal.PtrToStructure(m_accessor.getValue(), typeof(vec3));
                return value.ToVector3D();
            }

            set
            {
                vec3 convertedValue = new vec3(value);
                m_accessor.setValue(ref convertedValue, Tag);
            }
        }

        /// <summary>
        /// Same native value as the Vector3D view, and only the conversion method differs, so a
        /// Point3D written here is read back through the Vector3D view from the same stored vec3.
        /// </summary>
        Point3D IComAccessorWrapper<Point3D>.Value
        {
            get
            {
                vec3 value = (vec3)Marshal.PtrToStructure(m_accessor.getValue(), typeof(vec3));
                return value.ToPoint3D();
            }

            set
            {
                vec3 convertedValue = new vec3(value);
                m_accessor.setValue(ref convertedValue, Tag);
            }
        }

        public override bool IsValid
        {
            get { return m_accessor != null; }
        }

        public override void Unbind()
        {
            m_accessor = null;
        }
    }

    /// <summary>
    /// Provides a helper class for easier access to a vec3 collection as a .NET list.
    /// </summary>
    internal class ComVec3CollectionAccessorWrapper : ComAccessorWrapper, 
        IComCollectionAccessorWrapper<Vector3D>, IComCollectionAccessorWrapper<Point3D>
    {
        private IVector3CollectionAccessor m_accessor;

        public ComVec3CollectionAccessorWrapper(IProperty property)
        {
            m_accessor = property as IVector3CollectionAccessor;
        }

        public int Count
        {
            get { return m_accessor.getSize(); }
            set { m_accessor.setSize(value, Tag); }
        }

        /// <summary>
        /// Explicit indexers let one collection serve both element types; each call converts a
        /// single element, and the only field is the accessor, so no list is cached on the managed
        /// side.
        /// </summary>
        Vector3D IComCollectionAccessorWrapper<Vector3D>.this[int index]
        {
            get
            {
                vec3 value = (vec3)Marshal.PtrToStructure(m_accessor.getValue(index), typeof(vec3));
                return value.ToVector3D();
            }

            set
            {
                vec3 convertedValue = new vec3(value);
                m_accessor.setValue(index, ref convertedValue, Tag);
            }
        }

        Point3D IComCollectionAccessorWrapper<Point3D>.this[int index]
        {
            get
            {
                vec3 value = (vec3)Marshal.PtrToStructure(m_accessor.getValue(index), typeof(vec3));
                return value.ToPoint3D();
            }

            set
            {
                vec3 convertedValue = new vec3(value);
                m_accessor.setValue(index, ref convertedValue, Tag);
            }
        }

        public override bool IsValid
        {
            get { return m_accessor != null; }
        }

        public override void Unbind()
        {
            m_accessor = null;
        }
    }

    /// <summary>
    /// Provides a helper class for easier access to a vec4 property.
    /// </summary>
    internal class ComVec4AccessorWrapper : ComAccessorWrapper, IComAccessorWrapper<Point4D>, IComAccessorWrapper<Quaternion>
    {
        private IVector4PropertyAccessor m_accessor;

        public ComVec4AccessorWrapper(IProperty property)
        {
            m_accessor = property as IVector4PropertyAccessor;
        }

        /// <summary>
        /// The vec4 is read as a Quaternion here and as a Point4D below; the interface the caller
        /// casts to picks which.
        /// </summary>
        Quaternion IComAccessorWrapper<Quaternion>.Value
        {
            get
            {
                vec4 value = (vec4)Marshal.PtrToStructure(m_accessor.getValue(), typeof(vec4));
                return value.ToQuaternion();
            }

            set
            {
                vec4 convertedValue = new vec4(value);
                m_accessor.setValue(ref convertedValue, Tag);
            }
        }

        Point4D IComAccessorWrapper<Point4D>.Value
        {
            get
            {
                vec4 value = (vec4)Marshal.PtrToStructure(m_accessor.getValue(), typeof(vec4));
                return value.ToPoint4D();
            }

            set
            {
                vec4 convertedValue = new vec4(value);
                m_accessor.setValue(ref convertedValue, Tag);
            }
        }

        public override bool IsValid
        {
            get { return m_accessor != null; }
        }

        public override void Unbind()
        {
            m_accessor = null;
        }
    }

    /// <summary>
    /// Provides a helper class for easier access to a vec4 collection as a .NET list.
    /// </summary>
    internal class ComVec4CollectionAccessorWrapper : ComAccessorWrapper, 
        IComCollectionAccessorWrapper<Quaternion>, IComCollectionAccessorWrapper<Point4D>
    {
        private IVector4CollectionAccessor m_accessor;

        public ComVec4CollectionAccessorWrapper(IProperty property)
        {
            m_accessor = property as IVector4CollectionAccessor;
        }

        public int Count
        {
            get { return m_accessor.getSize(); }
            set { m_accessor.setSize(value, Tag); }
        }

        /// <summary>
        /// Casting the wrapper to IComCollectionAccessorWrapper&lt;Quaternion&gt; selects this
        /// indexer, while Count is shared by both views.
        /// </summary>
        Quaternion IComCollectionAccessorWrapper<Quaternion>.this[int index]
        {
            get
            {
                vec4 value = (vec4)Marshal.PtrToStructure(m_accessor.getValue(index), typeof(vec4));
                return value.ToQuaternion();
            }

            set
            {
                vec4 convertedValue = new vec4(value);
                // Each set writes one element with Tag, so setting many elements makes one native
                // call per element.
                m_accessor.setValue(index, ref convertedValue, Tag);
            }
        }

        Point4D IComCollectionAccessorWrapper<Point4D>.this[int index]
        {
            get
            {
                vec4 value = (vec4)Marshal.PtrToStructure(m_accessor.getValue(index), typeof(vec4));
                return value.ToPoint4D();
            }

            set
            {
                vec4 convertedValue = new vec4(value);
                m_accessor.setValue(index, ref convertedValue, Tag);
            }
        }

        public override bool IsValid
        {
            get { return m_accessor != null; }
        }

        public override void Unbind()
        {
            // Clearing the field makes IsValid false; Count and the indexers then throw on the
            // null accessor.
            m_accessor = null;
        }
    }
}
