namespace Rig.Interop
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Color PropertyAccessor
    /// </summary>
    class ComColorAccessorWrapper : ComAccessorWrapper, IComAccessorWrapper<System.Windows.Media.Color>
    {
        private Com.IColorPropertyAccessor m_accessor;

        public ComColorAccessorWrapper(Com.IProperty property)
        {
            m_accessor = property as Rig.Interop.Com.IColorPropertyAccessor;
        }

        /// <summary>
        /// Property value wrapper
        /// </summary>
        public System.Windows.Media.Color Value
        {
            get
            {
                // The host returns a pointer to its colour struct; the data is copied into a
                // managed Com.color before converting, so only the copy is used.
                Com.color val = (Com.color)Marshal.PtrToStructure(m_accessor.getValue(), typeof(Com.color));
                return val.ToColor();
            }
            set
            {
                // Passed by ref because the host accessor takes the struct by reference; the
                // wrapper keeps no reference to it afterwards.
                Com.color val = new Com.color(value);
                m_accessor.setValue(ref val, Tag);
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
