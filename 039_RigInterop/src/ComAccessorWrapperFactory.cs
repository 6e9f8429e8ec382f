/*
 * Maps requested wrapper interface types to delegates that build typed accessor wrappers around a
 * COM property object. It also turns a COM property into a typed property bound to such a wrapper.
 * The static constructor fills one shared registry before any member runs. ContainsFactory,
 * RegisterAccessorFactory and CreateAccessor all read or extend that registry, and CreateAccessor
 * looks up a delegate by exact wrapper interface type and calls it with the property.
 * CreateProperty does not use the registry: it tests which COM accessor interface the property
 * implements and builds the matching wrapper and property directly.
 */
namespace Rig.Interop
{
    using System;
    using System.Collections.Specialized;

    /// <summary>
    /// Creates accessor wrappers for properties
    /// </summary>
    static class ComAccessorWrapperFactory
    {
        /// <summary>
        /// Lookup table for factories
        /// </summary>
        static HybridDictionary s_typeRegistry;

        /// <summary>
        /// Runs once, before the first use of any member, so the built-in entries are always
        /// present. They can't be replaced later, because RegisterAccessorFactory rejects existing
        /// keys. Keys are wrapper interface types, not value types: the int entry is keyed by
        /// typeof(IComAccessorWrapper&lt;int&gt;), so a lookup of typeof(int) finds nothing.
        /// </summary>
        static ComAccessorWrapperFactory()
        {
            // HybridDictionary stores keys and values as object, so each lambda is wrapped in an
            // explicit Func that CreateAccessor casts back; with 37 entries it is backed by a hash
            // table rather than a list.
            s_typeRegistry = new HybridDictionary();
            s_typeRegistry.Add(typeof(IComAccessorWrapper<char>), new Func<Com.IProperty, IComAccessorWrapper>(p => new ComCharAccessorWrapper(p)));
            s_typeRegistry.Add(typeof(IComAccessorWrapper<short>), new Func<Com.IProperty, IComAccessorWrapper>(p => new ComShortAccessorWrapper(p)));
            s_typeRegistry.Add(typeof(IComAccessorWrapper<int>), new Func<Com.IProperty, IComAccessorWrapper>(p => new ComIntAccessorWrapper(p)));
            s_typeRegistry.Add(typeof(IComAccessorWrapper<long>), new Func<Com.IProperty, IComAccessorWrapper>(p => new ComLongAccessorWrapper(p)));
            s_typeRegistry.Add(typeof(IComAccessorWrapper<byte>), new Func<Com.IProperty, IComAccessorWrapper>(p => new ComByteAccessorWrapper(p)));
            s_typeRegistry.Add(typeof(IComAccessorWrapper<ushort>), new Func<Com.IProperty, IComAccessorWrapper>(p => new ComUShortAccessorWrapper(p)));
            s_typeRegistry.Add(typeof(IComAccessorWrapper<uint>), new Func<Com.IProperty, IComAccessorWrapper>(p => new ComUIntAccessorWrapper(p)));
            s_typeRegistry.Add(typeof(IComAccessorWrapper<ulong>), new Func<Com.IProperty, IComAccessorWrapper>(p => new ComULongAccessorWrapper(p)));
            s_typeRegistry.Add(typeof(IComAccessorWrapper<float>), new Func<Com.IProperty, IComAccessorWrapper>(p => new ComFloatAccessorWrapper(p)));
            // A double request gets ComDoubleAccessorWrapper, which reads and writes through the
            // float COM accessor, so stored values keep only float precision.
            s_typeRegistry.Add(typeof(IComAccessorWrapper<double>), new Func<Com.IProperty, IComAccessorWrapper>(p => new ComDoubleAccessorWrapper(p)));
            s_typeRegistry.Add(typeof(IComAccessorWrapper<string>), new Func<Com.IProperty, IComAccessorWrapper>(p => new ComStringAccessorWrapper(p)));
            s_typeRegistry.Add(typeof(IComAccessorWrapper<bool>), new Func<Com.IProperty, IComAccessorWrapper>(p => new ComBoolAccessorWrapper(p)));
            s_typeRegistry.Add(typeof(IComAccessorWrapper<Guid>), new Func<Com.IProperty, IComAccessorWrapper>(p => new ComGuidAccessorWrapper(p)));
            // The class is chosen each time the delegate runs, from the pointer size of the
            // current process: IntPtr.Size is 4 in a 32-bit process, giving
            // ComIntPtrAccessorWrapper32, and 8 in a 64-bit one, giving
            // ComIntPtrAccessorWrapper64. The cast gives both branches of the conditional one
            // type.
            s_typeRegistry.Add(typeof(IComAccessorWrapper<IntPtr>), new Func<Com.IProperty, IComAccessorWrapper>(p => IntPtr.Size == 4 ? (IComAccessorWrapper)new ComIntPtrAccessorWrapper32(p) : new ComIntPtrAccessorWrapper64(p)));
            s_typeRegistry.Add(typeof(IComAccessorWrapper<System.Windows.Point>), new Func<Com.IProperty, IComAccessorWrapper>(p => new ComVec2AccessorWrapper(p)));
            // Vector3D and Point3D keys both build ComVec3AccessorWrapper, and the Quaternion and
            // Point4D keys below both build ComVec4AccessorWrapper, so two requested types share
            // one wrapper class.
            s_typeRegistry.Add(typeof(IComAccessorWrapper<System.Windows.Media.Media3D.Vector3D>), new Func<Com.IProperty, IComAccessorWrapper>(p => new ComVec3AccessorWrapper(p)));
            s_typeRegistry.Add(typeof(IComAccessorWrapper<System.Windows.Media.Media3D.Point3D>), new Func<Com.IProperty, IComAccessorWrapper>(p => new ComVec3AccessorWrapper(p)));
            s_typeRegistry.Add(typeof(IComAccessorWrapper<System.Windows.Media.Media3D.Quaternion>), new Func<Com.IProperty, IComAccessorWrapper>(p => new ComVec4AccessorWrapper(p)));
            s_typeRegistry.Add(typeof(IComAccessorWrapper<System.Windows.Media.Media3D.Point4D>), new Func<Com.IProperty, IComAccessorWrapper>(p => new ComVec4AccessorWrapper(p)));
            s_typeRegistry.Add(typeof(IComAccessorWrapper<System.Windows.Media.Color>), new Func<Com.IProperty, IComAccessorWrapper>(p => new ComColorAccessorWrapper(p)));
            s_typeRegistry.Add(typeof(IComAccessorWrapper<System.Windows.Media.Media3D.Rect3D>), new Func<Com.IProperty, IComAccessorWrapper>(p => new ComAABoxAccessorWrapper(p)));
            // Collection entries are keyed by IComCollectionAccessorWrapper<T> and cover fewer
            // element types than the single-value entries. There is no key for string, bool, Guid,
            // IntPtr or Rect3D collections, so requesting one throws in CreateAccessor unless it
            // was added through RegisterAccessorFactory.
            s_typeRegistry.Add(typeof(IComCollectionAccessorWrapper<char>), new Func<Com.IProperty, IComAccessorWrapper>(p => new ComCharCollectionAccessorWrapper(p)));
            s_typeRegistry.Add(typeof(IComCollectionAccessorWrapper<short>), new Func<Com.IProperty, IComAccessorWrapper>(p => new ComShortCollectionAccessorWrapper(p)));
            s_typeRegistry.Add(typeof(IComCollectionAccessorWrapper<int>), new Func<Com.IProperty, IComAccessorWrapper>(p => new ComIntCollectionAccessorWrapper(p)));
            s_typeRegistry.Add(typeof(IComCollectionAccessorWrapper<long>), new Func<Com.IProperty, IComAccessorWrapper>(p => new ComLongCollectionAccessorWrapper(p)));
            s_typeRegistry.Add(typeof(IComCollectionAccessorWrapper<byte>), new Func<Com.IProperty, IComAccessorWrapper>(p => new ComByteCollectionAccessorWrapper(p)));
            s_typeRegistry.Add(typeof(IComCollectionAccessorWrapper<ushort>), new Func<Com.IProperty, IComAccessorWrapper>(p => new ComUShortCollectionAccessorWrapper(p)));
            s_typeRegistry.Add(typeof(IComCollectionAccessorWrapper<uint>), new Func<Com.IProperty, IComAccessorWrapper>(p => new ComUIntCollectionAccessorWrapper(p)));
            s_typeRegistry.Add(typeof(IComCollectionAccessorWrapper<ulong>), new Func<Com.IProperty, IComAccessorWrapper>(p => new ComULongCollectionAccessorWrapper(p)));
            s_typeRegistry.Add(typeof(IComCollectionAccessorWrapper<float>), new Func<Com.IProperty, IComAccessorWrapper>(p => new ComFloatCollectionAccessorWrapper(p)));
            // Double collections also go through the float collection accessor, as with single
            // doubles.
            s_typeRegistry.Add(typeof(IComCollectionAccessorWrapper<double>), new Func<Com.IProperty, IComAccessorWrapper>(p => new ComDoubleCollectionAccessorWrapper(p)));
            s_typeRegistry.Add(typeof(IComCollectionAccessorWrapper<System.Windows.Point>), new Func<Com.IProperty, IComAccessorWrapper>(p => new ComVec2CollectionAccessorWrapper(p)));
            s_typeRegistry.Add(typeof(IComCollectionAccessorWrapper<System.Windows.Media.Media3D.Vector3D>), new Func<Com.IProperty, IComAccessorWrapper>(p => new ComVec3CollectionAccessorWrapper(p)));
            s_typeRegistry.Add(typeof(IComCollectionAccessorWrapper<System.Windows.Media.Media3D.Point3D>), new Func<Com.IProperty, IComAccessorWrapper>(p => new ComVec3CollectionAccessorWrapper(p)));
            s_typeRegistry.Add(typeof(IComCollectionAccessorWrapper<System.Windows.Media.Media3D.Quaternion>), new Func<Com.IProperty, IComAccessorWrapper>(p => new ComVec4CollectionAccessorWrapper(p)));
            s_typeRegistry.Add(typeof(IComCollectionAccessorWrapper<System.Windows.Media.Media3D.Point4D>), new Func<Com.IProperty, IComAccessorWrapper>(p => new ComVec4CollectionAccessorWrapper(p)));
            s_typeRegistry.Add(typeof(IComCollectionAccessorWrapper<System.Windows.Media.Color>), new Func<Com.IProperty, IComAccessorWrapper>(p => new ComColorCollectionAccessorWrapper(p)));
        }

        /// <summary>
        /// checks if the type factory is registerd
        /// </summary>
        public static bool ContainsFactory(System.Type propertyType)
        {
            // Matches the exact Type of the wrapper interface, e.g.
            // typeof(IComCollectionAccessorWrapper<int>) gives true while typeof(int) gives false.
            return s_typeRegistry.Contains(propertyType);
        }

        /// <summary>
        /// Add Custom type
        /// </summary>
        public static void RegisterAccessorFactory(System.Type propertyType, Func<Com.IProperty, IComAccessorWrapper> factory)
        {
            // Duplicates are rejected before Add with a specific message, which also keeps the
            // built-in entries from being overwritten. The factory itself is not checked: a null
            // factory is stored, and CreateAccessor then returns null for that type instead of
            // throwing.
            if (s_typeRegistry.Contains(propertyType))
            {
                throw new System.ArgumentException("Accessor already registered");
            }
            // The parameter type means every stored value is a Func<Com.IProperty,
            // IComAccessorWrapper> or null, which is what the cast in CreateAccessor relies on.
            s_typeRegistry.Add(propertyType, factory);
        }

        /// <summary>
        /// Creates a wrapper for an accessor
        /// </summary>
        /// <param name="property">The interop Property</param>
        /// <param name="requestedAccessorType">The type of accessor which should be created</param>
        public static IComAccessorWrapper CreateAccessor(Com.IProperty property, Type requestedAccessorType)
        {
            // Both null inputs raise ArgumentException, not ArgumentNullException, so callers
            // catching by exception type must catch the base type.
            if (property == null) throw new System.ArgumentException("property can not be null");
            if (null == requestedAccessorType) throw new System.ArgumentException("accsessor type can not be null");
            IComAccessorWrapper accessorWrapper = null;
            // A type found neither among the built-in entries nor among custom registrations
            // raises ArgumentException instead of returning null.
            if (!s_typeRegistry.Contains(requestedAccessorType))
            {
                throw new System.ArgumentException("Accessor not registered");
            }
            Func<Com.IProperty, IComAccessorWrapper> factory = (Func<Com.IProperty, IComAccessorWrapper>)s_typeRegistry[requestedAccessorType];
            if (null != factory)
            {
                // The result is returned without checking IsValid. Wrapper constructors convert
                // with as, so asking for IComAccessorWrapper<int> on a property that only
                // implements the bool accessor yields a ComIntAccessorWrapper whose IsValid is
                // false, and reading its Value then throws NullReferenceException.
                accessorWrapper = factory(property);
            }
            return accessorWrapper;
        }

        /// <summary>
        /// Creates a property from the interop com Property
        /// </summary>
        /// <param name="property">the interop Property</param>
        /// <param name="propertyName">The name of the current property</param>
        /// <param name="manager">The parent manager</param>
        public static PropertyBase CreateProperty(Com.IProperty property, string propertyName, PropertyManager manager)
        {
            if (property == null)
            {
                throw new System.ArgumentException("comProperty can not be null");

            }

            IComAccessorWrapper accessorWrapper = null;
            PropertyBase Property = null;

            // The branches test the COM accessor interfaces in a fixed order, and the first match
            // wins, so an object implementing several of them is handled as the earliest, with
            // float tried first.
            if (property is Com.IFloatPropertyAccessor)
            {
                // A float property is exposed as Property<double>, so values written from managed
                // code are narrowed to float before they reach the COM object.
                accessorWrapper = new ComDoubleAccessorWrapper(property);
                Property = new Property<double>(propertyName);
            }
            else if (property is Com.IIntPropertyAccessor)
            {
                accessorWrapper = new ComIntAccessorWrapper(property);
                Property = new Property<int>(propertyName);
            }
            else if (property is Com.IBoolPropertyAccessor)
            {
                accessorWrapper = new ComBoolAccessorWrapper(property);
                Property = new Property<bool>(propertyName);
            }
            else if (property is Com.IStringPropertyAccessor)
            {
                accessorWrapper = new ComStringAccessorWrapper(property);
                Property = new Property<string>(propertyName);
            }
            else if (property is Com.IGuidPropertyAccessor)
            {
                accessorWrapper = new ComGuidAccessorWrapper(property);
                Property = new Property<Guid>(propertyName);
            }
            else if (property is Com.IVector2PropertyAccessor)
            {
                // Vector2 surfaces as Point, Vector3 as Vector3D and Vector4 as Quaternion; the
                // Point3D and Point4D types that CreateAccessor offers are never produced here.
                accessorWrapper = new ComVec2AccessorWrapper(property);
                Property = new Property<System.Windows.Point>(propertyName);
            }
            else if (property is Com.IVector3PropertyAccessor)
            {
                accessorWrapper = new ComVec3AccessorWrapper(property);
                Property = new Property<System.Windows.Media.Media3D.Vector3D>(propertyName);
            }
            else if (property is Com.IVector4PropertyAccessor)
            {
                accessorWrapper = new ComVec4AccessorWrapper(property);
                Property = new Property<System.Windows.Media.Media3D.Quaternion>(propertyName);
            }
            else if (property is Com.IColorPropertyAccessor)
            {
                accessorWrapper = new ComColorAccessorWrapper(property);
                Property = new Property<System.Windows.Media.Color>(propertyName);
            }
            else if (property is Com.IIntCollectionAccessor)
            {
                // Collections follow the same pattern with CollectionProperty<T>, for int, float
                // (as double), Vector2, Vector3, Vector4 and color elements only.
                accessorWrapper = new ComIntCollectionAccessorWrapper(property);
                Property = new CollectionProperty<int>(propertyName);
            }
            else if (property is Com.IFloatCollectionAccessor)
            {
                accessorWrapper = new ComDoubleCollectionAccessorWrapper(property);
                Property = new CollectionProperty<double>(propertyName);
            }
            else if (property is Com.IVector2CollectionAccessor)
            {
                accessorWrapper = new ComVec2CollectionAccessorWrapper(property);
                Property = new CollectionProperty<System.Windows.Point>(propertyName);
            }
            else if (property is Com.IVector3CollectionAccessor)
            {
                accessorWrapper = new ComVec3CollectionAccessorWrapper(property);
                Property = new CollectionProperty<System.Windows.Media.Media3D.Vector3D>(propertyName);
            }
            else if (property is Com.IVector4CollectionAccessor)
            {
                accessorWrapper = new ComVec4CollectionAccessorWrapper(property);
                Property = new CollectionProperty<System.Windows.Media.Media3D.Quaternion>(propertyName);
            }
            else if (property is Com.IColorCollectionAccessor)
            {
                accessorWrapper = new ComColorCollectionAccessorWrapper(property);
                Property = new CollectionProperty<System.Windows.Media.Color>(propertyName);
            }
            // Wrapper and property come from the same branch, so their element types agree, e.g.
            // ComIntAccessorWrapper with Property<int>. Bind receives the raw COM object, that
            // wrapper and the manager together.
            Property.Bind(property, accessorWrapper, manager);
            return Property;
        }
    }
}
