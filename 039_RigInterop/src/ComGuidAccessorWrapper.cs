/*
 * Wraps the COM Guid property accessor so that a managed Guid can be read from it and written to
 * it.
 */
using System;
using System.Runtime.InteropServices;

namespace Rig.Interop
{
    class ComGuidAccessorWrapper : ComAccessorWrapper, IComAccessorWrapper<Guid>
    {
        private Com.IGuidPropertyAccessor m_accessor;

        public ComGuidAccessorWrapper(Com.IProperty property)
        {
            m_accessor = property as Com.IGuidPropertyAccessor;
        }

        public Guid Value
        {
            get
            {
                // getValue returns a pointer to native memory; PtrToStructure copies the 16 bytes
                // into a new managed Guid, so later native changes do not show in the returned
                // value.
                return (Guid) Marshal.PtrToStructure(m_accessor.getValue(), typeof(Guid));
            }
            set
            {
                // Passed by reference, so the accessor receives the address of the caller's Guid
                // value.
                m_accessor.setValue(ref value, Tag);
            }
        }
        #region IComAccessorWrapper Members

        /// <summary>
        /// Unbinds this wrapper from the COM property.  This will cause any subsequent accesses to throw.
        /// </summary>
        override public void Unbind()
        {
            m_accessor = null;
        }

        public override bool IsValid
        {
            get
            {
                return m_accessor != null;
            }
        }

        #endregion
    }
}
