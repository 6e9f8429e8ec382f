// Stand-in for BLToolkit's TypeBuilder attributes and ISetParent, written from the tree's callers.
using System;
using System.Reflection;

namespace BLToolkit.TypeBuilder
{
    /// <summary>
    /// The abstract property is held by an instance of <see cref="InstanceType"/>, created with its owner;
    /// the property reads the instance's [GetValue] member and writes its [SetValue] member.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class InstanceTypeAttribute : Attribute
    {
        public InstanceTypeAttribute(Type instanceType)
        {
            InstanceType = instanceType;
        }

        public Type InstanceType { get; }
    }

    /// <summary>Marks the member of an instance type that its owner's property reads.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class GetValueAttribute : Attribute
    {
    }

    /// <summary>Marks the member of an instance type that its owner's property writes.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class SetValueAttribute : Attribute
    {
    }

    /// <summary>A member object told its owner and the owner's property when the owner is created.</summary>
    public interface ISetParent
    {
        void SetParent(object parent, PropertyInfo propertyInfo);
    }
}
