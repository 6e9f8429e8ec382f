/*
 * Adapts the COM float property accessor to managed wrappers. A shared base stores the accessor
 * and tracks validity, and two subclasses expose the same float storage as float or as double.
 */
namespace Rig.Interop
{
    class ComFloatAccessorWrapperBase : ComAccessorWrapper
    {
        protected Com.IFloatPropertyAccessor m_accessor;

        public ComFloatAccessorWrapperBase(Com.IProperty property)
        {
            // The as conversion yields null when the property is not a float accessor, leaving
            // IsValid false so that any Value access throws.
            m_accessor = property as Rig.Interop.Com.IFloatPropertyAccessor;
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
    /// Class thats wraps the accessor for a float property
    /// </summary>
    class ComFloatAccessorWrapper : ComFloatAccessorWrapperBase, IComAccessorWrapper<float>
    {
        public ComFloatAccessorWrapper(Com.IProperty property) : base(property)
        {
        }

        public float Value
        {
            get
            {
                return m_accessor.getValue();
            }
            set
            {
                m_accessor.setValue(value, Tag);
            }
        }
    }

    /// <summary>
    /// Class that wraps the accessor for a double property
    /// </summary>
    class ComDoubleAccessorWrapper : ComFloatAccessorWrapperBase, IComAccessorWrapper<double>
    {
        public ComDoubleAccessorWrapper(Com.IProperty property) : base(property) 
        {
        }

        public double Value
        {
            get
            {
                return m_accessor.getValue();
            }
            set
            {
                // Narrowed to float before the call, e.g. setting 0.1 reads back as
                // 0.100000001490116.
                m_accessor.setValue((float)value, Tag);
            }
        }
    }
}
