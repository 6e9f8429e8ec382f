namespace Rig.Interop
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// A wrapper over IColorCollectionAccessor
    /// </summary>
    class ComColorCollectionAccessorWrapper : ComAccessorWrapper, IComCollectionAccessorWrapper<System.Windows.Media.Color>
    {
        /// <summary>
        /// Stays null if the property is not a colour collection; all members except IsValid and
        /// Unbind then throw.
        /// </summary>
        private Com.IColorCollectionAccessor m_accessor = null;

        /// <summary>
        /// Color collection accessor constructor
        /// </summary>
        /// <param name="property"></param>
        public ComColorCollectionAccessorWrapper(Com.IProperty property)
        {
            m_accessor = property as Rig.Interop.Com.IColorCollectionAccessor;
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
            // Resizes the host collection; how new elements are filled is decided by the host.
            set
            {
                m_accessor.setSize(value, Tag);
            }
        }

        /// <summary>
        /// Indexer
        /// </summary>
        /// <param name="index">The index in the collection of the item in question</param>
        public System.Windows.Media.Color this[int index]
        {
            get
            {
                // Each element read marshals a fresh copy from the pointer the host returns for
                // that index; no index check is made here.
                return ((Com.color)Marshal.PtrToStructure(m_accessor.getValue(index), typeof(Rig.Interop.Com.color))).ToColor();
            }
            set
            {
                Com.color val = new Com.color(value);
                // Element writes go through a temporary struct passed by ref, together with Tag.
                m_accessor.setValue(index, ref val, Tag);
            }
        }

        /// <summary>
        /// Gets whether or not this wrapper is backing a valid property object.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                return m_accessor != null;
            }
        }

        /// <summary>
        /// Unbinds this wrapper from the COM property.  This will cause any subsequent accesses to throw.
        /// </summary>
        public override void Unbind()
        {
            m_accessor = null;
        }
    }
}
