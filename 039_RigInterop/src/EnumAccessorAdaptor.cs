namespace Rig.Interop
{
    using System;

    /// <summary>
    /// Presents an integer-backed accessor as an enum-typed accessor; AccessorValueType is the
    /// integer type the inner wrapper really stores.
    /// </summary>
    abstract class EnumAccessorAdaptorBase<EnumType, AccessorValueType> : IComAccessorWrapper<EnumType>
    {
        /// <summary>
        /// The registry key for the inner wrapper, so callers can request the right underlying
        /// accessor before wrapping it.
        /// </summary>
        public static readonly Type kAccessorType = typeof(IComAccessorWrapper<AccessorValueType>);

        protected IComAccessorWrapper<AccessorValueType> m_accessor;

        public abstract EnumType Value { get; set; }

        public EnumAccessorAdaptorBase(IComAccessorWrapper<AccessorValueType> accessor)
        {
            m_accessor = accessor;
        }

        /// <summary>
        /// Gets the property identifier for an underlying property.
        /// </summary>
        /// <remarks>This value is non-zero if the wrapper is bound.</remarks>
        public IntPtr Tag
        {
            // Throws NullReferenceException once unbound, because the inner wrapper reference is
            // cleared.
            get { return m_accessor.Tag; }
        }
        /// <summary>
        /// Gets whether or not this wrapper is backing a valid property object.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if (m_accessor == null)
                    return false;
                return m_accessor.IsValid;
            }
        }

        /// <summary>
        /// Unbinds this wrapper from the COM property.  This will cause any subsequent accesses to throw.
        /// </summary>
        public void Unbind()
        {
            // Unbinding cascades to the inner wrapper, so the adaptor owns it and that wrapper
            // must not be reused afterwards.
            if (m_accessor != null)
                m_accessor.Unbind();
            m_accessor = null;
        }
    }

    /// <summary>
    /// Allows a Flags<> property accessor to be used as an Enum<> property accessor
    /// </summary>
    /// <typeparam name="T">Enum type backing this flags property.</typeparam>
    class FlagsAccessorAdaptor<T> : EnumAccessorAdaptorBase<T, uint>
    {
        /// <summary>
        /// If the accessor is not a uint wrapper, "as" yields null and IsValid reports false
        /// instead of throwing here.
        /// </summary>
        public FlagsAccessorAdaptor(IComAccessorWrapper accessor) : base(accessor as IComAccessorWrapper<uint>) { }

        public override T Value
        {
            get { return (T)Enum.ToObject(typeof(T), m_accessor.Value); }
            // Convert.ToUInt32 throws OverflowException for an enum whose underlying value is
            // negative.
            set { m_accessor.Value = Convert.ToUInt32(value); }
        }
    }

    /// <summary>
    /// Allows a int-based Flag<> property accessor to be used as a Flags<> property accessor
    /// </summary>
    /// <typeparam name="T">Enum type backing this flag property.</typeparam>
    class EnumAccessorAdaptor<T> : EnumAccessorAdaptorBase<T, int>
    {
        public EnumAccessorAdaptor(IComAccessorWrapper accessor) : base(accessor as IComAccessorWrapper<int>) { }

        public override T Value
        {
            get { return (T)Enum.ToObject(typeof(T), m_accessor.Value); }
            // Convert.ToInt32 throws OverflowException for enum values outside the int range, such
            // as large uint or long values.
            set { m_accessor.Value = Convert.ToInt32(value); }
        }
    }
}
