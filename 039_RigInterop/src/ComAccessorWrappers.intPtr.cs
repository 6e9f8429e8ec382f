using Rig.Interop.Com;
using System;
using System.Windows;
using System.Windows.Media.Media3D;

namespace Rig.Interop
{
    /// <summary>
    /// Provides a helper class for easier access to a property with a int pointer property type.
    /// </summary>
    internal class ComIntPtrAccessorWrapperBase<A> : ComAccessorWrapper
    {
        protected A m_accessor;

        public ComIntPtrAccessorWrapperBase(A accessor)
        {
            m_accessor = accessor;
        }

        public override bool IsValid
        {
            get { return m_accessor != null; }
        }

        /// <summary>
        /// After Unbind, IsValid is false, and any further access throws a NullReferenceException.
        /// </summary>
        public override void Unbind()
        {
            m_accessor = default(A);
        }
    }

    /// <summary>
    /// Provides a helper class for easier access to a property with a int pointer property type within RIG.
    /// </summary>
    internal class ComIntPtrAccessorWrapper32 : ComIntPtrAccessorWrapperBase<IUIntPropertyAccessor>, IComAccessorWrapper<IntPtr>
    {
        /// <summary>
        /// A pointer stored in a 32-bit unsigned property, for use when pointers are four bytes.
        /// </summary>
        public ComIntPtrAccessorWrapper32(IProperty property)
            :base(property as IUIntPropertyAccessor)
        {}

        public IntPtr Value
        {
            // The cast to int keeps the bit pattern. For example, 0xFFFFFFFF becomes IntPtr(-1).
            get { return new IntPtr((int)m_accessor.getValue()); }
            // ToInt32 throws OverflowException if the pointer value does not fit in 32 bits.
            set { m_accessor.setValue((uint)value.ToInt32(), Tag); }
        }
    }

    /// <summary>
    /// Provides a helper class for easier access to a property with a int pointer property type within RIG.
    /// </summary>
    internal class ComIntPtrAccessorWrapper64 : ComIntPtrAccessorWrapperBase<IULongPropertyAccessor>, IComAccessorWrapper<IntPtr>
    {
        /// <summary>
        /// A pointer stored in a 64-bit unsigned property.
        /// </summary>
        public ComIntPtrAccessorWrapper64(IProperty property)
            :base(property as IULongPropertyAccessor)
        { }

        public IntPtr Value
        {
            // The unchecked cast to long keeps the bits, so values above long.MaxValue come back
            // negative.
            get { return new IntPtr((long)m_accessor.getValue()); }
            set { m_accessor.setValue((ulong)value.ToInt64(), Tag); }
        }
    }
}
