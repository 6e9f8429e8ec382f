/*
 * Non-generic base for native property wrappers; it only reports whether the native property
 * rejects writes.
 */
namespace Rig.Interop.Core
{
    public abstract class Property : ComObject
    {
        public bool IsReadOnly
        {
            get
            {
                return GetComInterface<IProperty>().IsReadOnly();
            }
        }


        protected Property()
        {
        }
    }
}
