// Stand-in for BLToolkit's TypeAccessor, MemberAccessor and InitContext, written from the tree's callers.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BLToolkit.Mapping;

namespace BLToolkit.Reflection
{
    /// <summary>Creates and copies instances of T; an abstract T gets its abstract properties implemented.</summary>
    public static class TypeAccessor<T>
    {
        public static T CreateInstanceEx()
        {
            return (T)MemberStore.CreateInstance(typeof(T), null);
        }

        public static T CreateInstanceEx(InitContext context)
        {
            return (T)MemberStore.CreateInstance(typeof(T), context?.Parameters);
        }

        public static T Copy(T source)
        {
            return Copy(source, CreateInstanceEx());
        }

        /// <summary>Copies the scalar members as <see cref="Map.ObjectToObject"/> does.</summary>
        public static T Copy(T source, T dest)
        {
            Map.ObjectToObject(source, dest);
            return dest;
        }
    }

    /// <summary>The members (public instance properties) of a type; a generated type shows its base's.</summary>
    public sealed class TypeAccessor : IEnumerable<MemberAccessor>
    {
        private static readonly ConcurrentDictionary<Type, TypeAccessor> s_accessors = new ConcurrentDictionary<Type, TypeAccessor>();

        private readonly Dictionary<string, MemberAccessor> m_members;

        private TypeAccessor(Type type)
        {
            m_members = type.GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Where(p => p.GetIndexParameters().Length == 0)
                .GroupBy(p => p.Name)
                .ToDictionary(g => g.Key, g => new MemberAccessor(g.First()));
        }

        internal static TypeAccessor GetAccessor(Type type)
        {
            while (type.Assembly.IsDynamic)
                type = type.BaseType;
            return s_accessors.GetOrAdd(type, t => new TypeAccessor(t));
        }

        internal MemberAccessor this[string name]
        {
            get { return m_members.TryGetValue(name, out var member) ? member : null; }
        }

        public IEnumerator<MemberAccessor> GetEnumerator()
        {
            return m_members.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>Reads and writes one property; the setter may be non-public.</summary>
    public sealed class MemberAccessor
    {
        private readonly PropertyInfo m_property;
        private readonly MethodInfo m_getter;
        private readonly MethodInfo m_setter;

        internal MemberAccessor(PropertyInfo property)
        {
            m_property = property;
            m_getter = property.GetGetMethod(true);
            m_setter = property.GetSetMethod(true);
        }

        public string Name
        {
            get { return m_property.Name; }
        }

        internal Type Type
        {
            get { return m_property.PropertyType; }
        }

        internal bool HasGetter
        {
            get { return m_getter != null; }
        }

        internal bool HasSetter
        {
            get { return m_setter != null; }
        }

        /// <summary>The attributes of type T on the property or on the declaration it overrides; null if none.</summary>
        public T[] GetAttributes<T>() where T : Attribute
        {
            var attributes = Attribute.GetCustomAttributes(m_property, typeof(T), true);
            return attributes.Length == 0 ? null : attributes.Cast<T>().ToArray();
        }

        public object GetValue(object o)
        {
            return m_getter.Invoke(o, null);
        }

        internal void SetValue(object o, object value)
        {
            m_setter.Invoke(o, new[] { value });
        }
    }

    /// <summary>What a creation passes on: the constructor arguments.</summary>
    public class InitContext
    {
        public object[] Parameters { get; set; }
    }
}
