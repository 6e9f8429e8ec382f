using Rig.Interop.Com;
using System.Windows;
using System.Windows.Media.Media3D;

namespace Rig.Interop
{
    /// <summary>
    /// Provides a helper class for easier access to a coll byte property within Rig as a .NET List or IList.
    /// </summary>
    internal class ComByteCollectionAccessorWrapper : ComIntCollectionAccessorWrapperBase<IByteCollectionAccessor>, IComCollectionAccessorWrapper<byte>
    {
        /// <summary>
        /// The property is cast with "as", so a property of another type yields a null accessor.
        /// IsValid then reports false and does not throw.
        /// </summary>
        public ComByteCollectionAccessorWrapper(IProperty property) :
            base(property as IByteCollectionAccessor)
        { }

        /// <summary>
        /// Setting Count resizes the native collection. The change is passed along with Tag.
        /// </summary>
        public int Count
        {
            get { return m_accessor.getSize(); }
            set { m_accessor.setSize(value, Tag); }
        }

        /// <summary>
        /// The index goes to the native accessor unchecked. Range handling is whatever getValue and
        /// setValue do.
        /// </summary>
        public byte this[int index]
        {
            get { return m_accessor.getValue(index); }
            set { m_accessor.setValue(index, value, Tag); }
        }
    }

    /// <summary>
    /// Provides a helper class for easier access to a coll uint property within Rig as a .NET List or IList.
    /// </summary>
    internal class ComUIntCollectionAccessorWrapper : ComIntCollectionAccessorWrapperBase<IUIntCollectionAccessor>, IComCollectionAccessorWrapper<uint>
    {
        /// <summary>
        /// A property that is not a uint collection leaves the accessor null instead of throwing.
        /// </summary>
        public ComUIntCollectionAccessorWrapper(IProperty property) :
            base(property as IUIntCollectionAccessor)
        { }

        /// <summary>
        /// Setting Count resizes the native collection, tagged with Tag.
        /// </summary>
        public int Count
        {
            get { return m_accessor.getSize(); }
            set { m_accessor.setSize(value, Tag); }
        }

        public uint this[int index]
        {
            get { return m_accessor.getValue(index); }
            set { m_accessor.setValue(index, value, Tag); }
        }
    }

    /// <summary>
    /// Wraps a collection of ulong values as a .NET list. A property of another type leaves the
    /// accessor null.
    /// </summary>
    internal class ComULongCollectionAccessorWrapper : ComIntCollectionAccessorWrapperBase<IULongCollectionAccessor>, IComCollectionAccessorWrapper<ulong>
    {
        public ComULongCollectionAccessorWrapper(IProperty property) :
            base(property as IULongCollectionAccessor)
        { }

        /// <summary>
        /// Setting Count resizes the native collection, tagged with Tag.
        /// </summary>
        public int Count
        {
            get { return m_accessor.getSize(); }
            set { m_accessor.setSize(value, Tag); }
        }

        public ulong this[int index]
        {
            get { return m_accessor.getValue(index); }
            set { m_accessor.setValue(index, value, Tag); }
        }
    }

    /// <summary>
    /// Provides a helper class for easier access to a coll ushort property within Rig as a .NET List or IList.
    /// </summary>
    internal class ComUShortCollectionAccessorWrapper : ComIntCollectionAccessorWrapperBase<IUShortCollectionAccessor>, IComCollectionAccessorWrapper<ushort>
    {
        /// <summary>
        /// A property that is not a ushort collection leaves the accessor null instead of throwing.
        /// </summary>
        public ComUShortCollectionAccessorWrapper(IProperty property) :
            base(property as IUShortCollectionAccessor)
        { }

        /// <summary>
        /// Setting Count resizes the native collection, tagged with Tag.
        /// </summary>
        public int Count
        {
            get { return m_accessor.getSize(); }
            set { m_accessor.setSize(value, Tag); }
        }

        public ushort this[int index]
        {
            get { return m_accessor.getValue(index); }
            set { m_accessor.setValue(index, value, Tag); }
        }
    }

    /// <summary>
    /// Provides a helper class for easier access to a coll char property within Rig as a .NET List or IList.
    /// </summary>
    internal class ComCharCollectionAccessorWrapper : ComIntCollectionAccessorWrapperBase<ICharCollectionAccessor>, IComCollectionAccessorWrapper<char>
    {
        /// <summary>
        /// A property that is not a char collection leaves the accessor null instead of throwing.
        /// </summary>
        public ComCharCollectionAccessorWrapper(IProperty property) :
            base(property as ICharCollectionAccessor)
        { }

        /// <summary>
        /// Setting Count resizes the native collection, tagged with Tag.
        /// </summary>
        public int Count
        {
            get { return m_accessor.getSize(); }
            set { m_accessor.setSize(value, Tag); }
        }

        /// <summary>
        /// Indexes pass to the native accessor without any bounds check here.
        /// </summary>
        public char this[int index]
        {
            get { return m_accessor.getValue(index); }
            set { m_accessor.setValue(index, value, Tag); }
        }
    }
}
