/*
 * Assembly-level, repeatable declaration of one property mapping, read by
 * RegisterPropertyHandlers. The property type keys the registry, the instance type closes the
 * FromPointer factory, and the interface type is passed to that factory.
 */
using System;


namespace Rig.Interop.Core
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class RigPropertyAttribute: Attribute
    {
        public RigPropertyAttribute(Type propertyType, Type instanceType, Type interfaceType)
        {
            PropertyType = propertyType;
            InstanceType = instanceType;
            InterfaceType = interfaceType;
        }


        internal Type PropertyType
        {
            get;
            private set;
        }


        internal Type InstanceType
        {
            get;
            private set;
        }


        internal Type InterfaceType
        {
            get;
            private set;
        }
    }
}
