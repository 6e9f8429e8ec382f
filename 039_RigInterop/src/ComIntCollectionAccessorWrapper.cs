namespace Rig.Interop
{
    /// <summary>
    /// Same pattern as ComIntAccessorWrapperBase, but over host collection accessors; A is null
    /// when the property is not the requested collection kind.
    /// </summary>
    class ComIntCollectionAccessorWrapperBase<A> : ComAccessorWrapper
    {
        protected A m_accessor;

        protected ComIntCollectionAccessorWrapperBase(A accessor)
        {
            m_accessor = accessor;
        }

        public override bool IsValid
        {
            get
            {
                return (null != m_accessor);
            }
        }

        public override void Unbind()
        {
            m_accessor = default(A);
        }
    }

    /// <summary>
    /// A wrapper over a IIntCollectionAccessor
    /// </summary>
    class ComIntCollectionAccessorWrapper : ComIntCollectionAccessorWrapperBase<Com.IIntCollectionAccessor>, IComCollectionAccessorWrapper<int>
    {
        public ComIntCollectionAccessorWrapper(Com.IProperty property)
            : base(property as Com.IIntCollectionAccessor)
        {
        }

        /// <summary>
        /// Gets the size of the collection
        /// </summary>
        public int Count
        {
            get
            {
                return m_accessor.getSize();
            }
            // Writes go to the host with Tag; negative or oversized counts are not checked here
            // and are left to the host.
            set
            {
                m_accessor.setSize(value, Tag);
            }
        }

        /// <summary>
        /// Indexer
        /// </summary>
        /// <param name="index">The index in the collection of the item in question</param>
        public int this[int index]
        {
            get
            {
                // No bounds check is made here; an out-of-range index is passed straight to the
                // host accessor.
                return m_accessor.getValue(index);
            }
            set
            {
                m_accessor.setValue(index, value, Tag);
            }
        }
    }

    class ComLongCollectionAccessorWrapper : ComIntCollectionAccessorWrapperBase<Com.ILongCollectionAccessor>, IComCollectionAccessorWrapper<long>
    {
        public ComLongCollectionAccessorWrapper(Com.IProperty property)
            : base(property as Com.ILongCollectionAccessor)
        {
        }

        /// <summary>
        /// Gets the size of the collection
        /// </summary>
        public int Count
        {
            get
            {
                return m_accessor.getSize();
            }
            set
            {
                m_accessor.setSize(value, Tag);
            }
        }

        /// <summary>
        /// Indexer
        /// </summary>
        /// <param name="index">The index in the collection of the item in question</param>
        public long this[int index]
        {
            get
            {
                return m_accessor.getValue(index);
            }
            set
            {
                m_accessor.setValue(index, value, Tag);
            }
        }
    }

    class ComShortCollectionAccessorWrapper : ComIntCollectionAccessorWrapperBase<Com.IShortCollectionAccessor>, IComCollectionAccessorWrapper<short>
    {
        public ComShortCollectionAccessorWrapper(Com.IProperty property)
            : base(property as Com.IShortCollectionAccessor)
        {
        }

        /// <summary>
        /// Gets the size of the collection
        /// </summary>
        public int Count
        {
            get
            {
                return m_accessor.getSize();
            }
            set
            {
                m_accessor.setSize(value, Tag);
            }
        }

        /// <summary>
        /// Indexer
        /// </summary>
        /// <param name="index">The index in the collection of the item in question</param>
        public short this[int index]
        {
            get
            {
                return m_accessor.getValue(index);
            }
            set
            {
                m_accessor.setValue(index, value, Tag);
            }
        }
    }
}
