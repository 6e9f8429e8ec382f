namespace Rig.Interop
{
    /// <summary>
    /// Bool PropertyAccessor
    /// </summary>
    class ComBoolAccessorWrapper : ComAccessorWrapper, IComAccessorWrapper<bool>
    {
        /// <summary>
        /// Null when the property does not implement the bool accessor interface, or after Unbind.
        /// </summary>
        private Com.IBoolPropertyAccessor m_accessor;

        public ComBoolAccessorWrapper(Com.IProperty property)
        {
            m_accessor = property as Rig.Interop.Com.IBoolPropertyAccessor;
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

        /// <summary>
        /// Property value accessor
        /// </summary>
        public bool Value
        {
            // Throws NullReferenceException when the wrapper is unbound or was built over a
            // non-bool property; check IsValid first.
            get
            {
                return m_accessor.getValue();
            }
            set
            {
                // Tag from the base class is passed with every write so the host can identify the
                // property being changed.
                m_accessor.setValue(value, Tag);
            }
        }
    }
}
