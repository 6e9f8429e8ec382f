/*
 * A subclass supplies a type name, a factory class and CreateInstance, and GetNativeFactory wraps
 * it in a NativeFactory that hands these to native callers through IFactory and IGenericFactory.
 * NativeFactory copies the type name into unmanaged memory once, when it is built, and returns
 * that pointer from getType until Dispose or the finalizer frees it.
 */
using System;
using Rig.Interop.Com;

namespace Rig.Interop
{
    public abstract class ClassFactory
    {

        /// <summary>
        /// Subclasses that give only a type name get FactoryClass.kClassGeneric.
        /// </summary>
        protected ClassFactory(string typeName) : this(typeName, FactoryClass.kClassGeneric)
        {
        }

        protected ClassFactory(string typeName, FactoryClass factoryClass)
        {
            TypeName = typeName;
            FactoryClass = factoryClass;
        }

        protected abstract object CreateInstance();

        public string TypeName { get; private set; }

        public FactoryClass FactoryClass { get; private set; }

        internal virtual IFactory GetNativeFactory()
        {
            return new NativeFactory(this);
        }

        internal sealed class NativeFactory : IFactory, IGenericFactory, IDisposable
        {
            private readonly ClassFactory m_owner;
            private IntPtr m_typeName;

            public NativeFactory( ClassFactory owner )
            {
                m_owner = owner;
                // StringToHGlobalUni allocates a null-terminated UTF-16 copy, so native code can
                // read the name without touching managed memory.
                m_typeName = System.Runtime.InteropServices.Marshal.StringToHGlobalUni( m_owner.TypeName );
            }

            ~NativeFactory()
            {
                if( IntPtr.Zero != m_typeName )
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal( m_typeName );
                }
            }

            public IntPtr getType()
            {
                // Callers get the same pointer on every call and must not free it; after Dispose
                // this returns IntPtr.Zero.
                return m_typeName;
            }

            public FactoryClass getClass()
            {
                return m_owner.FactoryClass;
            }

            public object createObject()
            {
                // Each call builds a fresh object through the owner's CreateInstance.
                return m_owner.CreateInstance();
            }

            public void Dispose()
            {
                if( IntPtr.Zero != m_typeName )
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal( m_typeName );
                    // Zeroing the field makes a second Dispose a no-op instead of a double free.
                    m_typeName = IntPtr.Zero;
                }
                GC.SuppressFinalize( this );
            }

        }
    }
}
