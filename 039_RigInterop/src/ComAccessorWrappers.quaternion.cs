/*
 * Exposes a Rig quaternion property as a .NET Quaternion by copying the native struct behind the
 * accessor's pointer on reads, and by passing a converted struct by reference, with Tag, on
 * writes.
 */
using Rig.Interop.Com;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media.Media3D;

namespace Rig.Interop
{
    /// <summary>
    /// Provides a helper class for easier access to a quaternion property within Rig as a .NET quaternion.
    /// </summary>
    internal class ComQuaternionAccessorWrapper : ComAccessorWrapper, IComAccessorWrapper<Quaternion>
    {
        private IQuaternionPropertyAccessor m_accessor;

        public ComQuaternionAccessorWrapper(IProperty property)
        {
            m_accessor = property as IQuaternionPropertyAccessor;
        }

        public Quaternion Value
        {
            get
            {
                // The accessor returns a pointer, and PtrToStructure copies its bytes into a
                // managed quaternion, so the returned value is a snapshot that later native
                // changes leave untouched.
                quaternion value = (quaternion)Marshal.PtrToStructure(m_accessor.getValue(), typeof(quaternion));
                return value.ToQuaternion();
            }

            set
            {
                quaternion convertedValue = new quaternion(value);
                m_accessor.setValue(ref convertedValue, Tag);
            }
        }

        public override bool IsValid
        {
            get { return m_accessor != null; }
        }

        public override void Unbind()
        {
            m_accessor = null;
        }
    }
}
