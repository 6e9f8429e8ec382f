/*
 * This wrapper turns an IAABoxPropertyAccessor into a typed Rect3D accessor. Reading copies a
 * native aabox struct from the pointer the accessor returns and converts it. Writing builds an
 * aabox from the Rect3D and passes it by reference together with the wrapper's Tag.
 */
using System.Runtime.InteropServices;
using System.Windows.Media.Media3D;
using Rig.Interop.Com;

namespace Rig.Interop
{
    internal class ComAABoxAccessorWrapper : ComAccessorWrapper, IComAccessorWrapper<Rect3D>
    {
        #region construction
        public ComAABoxAccessorWrapper( IProperty property )
        {
            // The as cast leaves the field null for a property of another kind, and IsValid then
            // reports false.
            m_accessor = property as IAABoxPropertyAccessor;
        }
        #endregion

        #region IComAccessorWrapper<Rect3D> Members
        public Rect3D Value
        {
            get
            {
                // PtrToStructure copies the struct out of the memory the accessor points to.
                var box = (aabox)Marshal.PtrToStructure( m_accessor.getValue(), typeof( aabox ) );
                return box.ToRect3D();
            }
            set
            {
                var box = new aabox( value );
                m_accessor.setValue( ref box, Tag );
            }
        }
        #endregion

        #region ComAccessorWrapper
        public override bool IsValid
        {
            get { return null != m_accessor; }
        }

        public override void Unbind()
        {
            m_accessor = null;
        }
        #endregion

        #region members
        private IAABoxPropertyAccessor m_accessor;
        #endregion
    }
}
