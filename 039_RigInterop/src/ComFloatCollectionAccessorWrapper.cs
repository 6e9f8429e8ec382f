namespace Rig.Interop
{
    /// <summary>
    /// Both float and double collection wrappers sit over the same single-precision host
    /// collection.
    /// </summary>
    class ComFloatCollectionAccessorWrapperBase : ComAccessorWrapper
    {
        protected Com.IFloatCollectionAccessor m_accessor;

        protected ComFloatCollectionAccessorWrapperBase(Com.IProperty property)
        {
            m_accessor = property as Rig.Interop.Com.IFloatCollectionAccessor;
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
            m_accessor = null;
        }
    }

    /// <summary>
    /// A wrapper over IFloatCollectionAccessor
    /// </summary>
    class ComFloatCollectionAccessorWrapper : ComFloatCollectionAccessorWrapperBase, IComCollectionAccessorWrapper<float>
    {
        public ComFloatCollectionAccessorWrapper(Com.IProperty property) : base(property) { }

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
        public float this[int index]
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

    /// <summary>
    /// A wrapper over IFloatCollectionAccessor
    /// </summary>
    class ComDoubleCollectionAccessorWrapper : ComFloatCollectionAccessorWrapperBase, IComCollectionAccessorWrapper<double>
    {
        public ComDoubleCollectionAccessorWrapper(Com.IProperty property) : base(property) { }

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
        public double this[int index]
        {
            get
            {
                return m_accessor.getValue(index);
            }
            set
            {
                // Each element is narrowed to float, so a value written and read back may differ
                // from the double that was set.
                m_accessor.setValue(index, (float)value, Tag);
            }
        }
    }
}
