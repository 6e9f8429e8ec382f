using System;
using Rig.Interop.Com;

namespace Rig.Interop
{
    /// <summary>
    /// Class to support for creating C# classes as Rig classes.
    /// </summary>
    public sealed class ObjectClassFactory : ClassFactory
    {
        private Type m_type;

        /// <summary>
        /// contractName is the name the class is registered under. It is passed to the base
        /// factory.
        /// </summary>
        public ObjectClassFactory(Type type, string contractName) : base(contractName)
        {
            m_type = type;
        }

        /// <summary>
        /// The type's full name is used as the contract name. For example, Foo.Bar registers as
        /// "Foo.Bar".
        /// </summary>
        public ObjectClassFactory(Type type) : this(type, type.FullName)
        { }

        protected override object CreateInstance()
        {
            // Needs a public parameterless constructor. Otherwise Activator throws
            // MissingMethodException.
            return Activator.CreateInstance(m_type);
        }
    }
}
