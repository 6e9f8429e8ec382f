/*
 * ComAccessorWrapper is the base for typed accessor wrappers: subclasses supply IsValid and
 * Unbind, and each instance gets a Tag from its identity hash, which setters pass to native
 * accessors.
 */
using System;
using System.Runtime.CompilerServices;

namespace Rig.Interop
{
    internal abstract class ComAccessorWrapper : IComAccessorWrapper
    {

        #region IComAccessorWrapper Members
        public abstract bool IsValid { get; }

        public abstract void Unbind();
        #endregion

        #region Construction
        protected ComAccessorWrapper()
        {
            // RuntimeHelpers.GetHashCode ignores GetHashCode overrides and stays fixed for the
            // object's lifetime, though distinct objects may share a value.
            m_tag = new IntPtr( RuntimeHelpers.GetHashCode( this ) );
        }
        #endregion

        #region Properties
        public IntPtr Tag { get { return m_tag; } }
        #endregion

        #region Members
        private IntPtr m_tag;
        #endregion
    }
}
