using Rig.Interop.Com;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media.Media3D;

namespace Rig.Interop
{
    /// <summary>
    /// Provides a helper class for easier access to a coll string property within Rig as a .NET string.
    /// </summary>
    internal class ComStringAccessorWrapper : ComAccessorWrapper, IComAccessorWrapper<string>
    {
        private IStringPropertyAccessor m_accessor;

        public ComStringAccessorWrapper(IProperty property)
        {
            m_accessor = property as IStringPropertyAccessor;
        }

        public string Value
        {
            // The native UTF-16 buffer is copied. A null pointer gives a null string.
            get { return Marshal.PtrToStringUni(m_accessor.getValue()); }
            // The managed string is marshalled by the interop signature.
            set { m_accessor.setValue(value, Tag); }
        }

        public override bool IsValid
        {
            get { return m_accessor != null; }
        }

        public override void Unbind()
        {
            // After Unbind, IsValid is false and Value throws.
            m_accessor = null;
        }
    }
}
