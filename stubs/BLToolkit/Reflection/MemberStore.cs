// Part of the BLToolkit stand-in (written from the tree's callers): the storage of generated abstract
// properties. The concrete types are made by Castle DynamicProxy (package Castle.Core).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BLToolkit.EditableObjects;
using BLToolkit.TypeBuilder;
using Castle.DynamicProxy;

namespace BLToolkit.Reflection
{
    /// <summary>
    /// Holds the values of one generated object's abstract properties and serves their accessors.
    /// A property of an <see cref="EditableObject"/> type, or one marked [InstanceType], holds an object
    /// created with its owner and told its parent through <see cref="ISetParent"/>.
    /// </summary>
    internal sealed class MemberStore : IInterceptor
    {
        /// <summary>
        /// Abstract types get a proxy subclass whose one interceptor is a MemberStore.
        /// CreateInstance builds one Field per abstract, non-indexed property before it creates the
        /// proxy, so the nested values (EditableObject or [InstanceType] ones) exist before their
        /// owner does, and SetParent reaches them only afterwards. An intercepted get_ call reads
        /// the Field named by the method name after its four-character prefix; any other accessor
        /// stores its first argument and notifies an EditableObject owner on change. BLToolkit
        /// itself emits such types with Reflection.Emit rather than intercepting calls.
        /// </summary>
        private static readonly ProxyGenerator s_generator = new ProxyGenerator();
        private static readonly ProxyGenerationOptions s_options = new ProxyGenerationOptions(new AbstractMembersHook());

        private readonly Dictionary<string, Field> m_fields = new Dictionary<string, Field>(StringComparer.Ordinal);

        internal IEnumerable<Field> Fields
        {
            get { return m_fields.Values; }
        }

        /// <summary>Creates an instance of the type: a generated subclass when it is abstract.</summary>
        internal static object CreateInstance(Type type, object[] parameters)
        {
            if (!type.IsAbstract)
                return Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, parameters, null);

            var store = new MemberStore();
            foreach (var property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var accessor = property.GetGetMethod(true) ?? property.GetSetMethod(true);
                if (accessor.IsAbstract && property.GetIndexParameters().Length == 0)
                    store.m_fields[property.Name] = new Field(property);
            }

            var instance = s_generator.CreateClassProxy(type, s_options, parameters ?? new object[0], store);
            foreach (var field in store.Fields)
            {
                if (field.Current is ISetParent child)
                    child.SetParent(instance, field.Property);
            }
            if (instance is EditableObject editable)
                editable.Store = store;
            return instance;
        }

        void IInterceptor.Intercept(IInvocation invocation)
        {
            var name = invocation.Method.Name;
            if (name.Length <= 4 || !m_fields.TryGetValue(name.Substring(4), out var field))
                throw new NotImplementedException(invocation.Method.ToString());

            if (name.StartsWith("get_", StringComparison.Ordinal))
                invocation.ReturnValue = field.Get();
            else if (field.Set(invocation.Arguments[0]) && invocation.Proxy is EditableObject owner)
                owner.NotifyMemberChanged(field.Name);
        }

        /// <summary>One property's original and current value.</summary>
        internal sealed class Field
        {
            private readonly PropertyInfo m_getValue;
            private readonly PropertyInfo m_setValue;

            internal Field(PropertyInfo property)
            {
                Property = property;
                var type = property.PropertyType;
                var instanceType = (InstanceTypeAttribute)Attribute.GetCustomAttribute(property, typeof(InstanceTypeAttribute), true);
                if (instanceType != null)
                {
                    Current = CreateInstance(instanceType.InstanceType, null);
                    var members = instanceType.InstanceType.GetProperties();
                    m_getValue = members.FirstOrDefault(p => p.IsDefined(typeof(GetValueAttribute), true));
                    m_setValue = members.FirstOrDefault(p => p.IsDefined(typeof(SetValueAttribute), true));
                }
                else if (typeof(EditableObject).IsAssignableFrom(type))
                {
                    Current = CreateInstance(type, null);
                }
                else if (type.IsValueType)
                {
                    Current = Activator.CreateInstance(type);
                }
                Original = Current;
            }

            internal PropertyInfo Property { get; }

            internal string Name
            {
                get { return Property.Name; }
            }

            internal object Original { get; private set; }

            internal object Current { get; private set; }

            internal bool IsDirty
            {
                get { return !Equals(Original, Current) || (Current is IEditable editable && editable.IsDirty); }
            }

            internal object Get()
            {
                return m_getValue == null ? Current : m_getValue.GetValue(Current, null);
            }

            /// <summary>Stores a value; false when it equals the current one.</summary>
            internal bool Set(object value)
            {
                if (m_setValue != null)
                {
                    m_setValue.SetValue(Current, value, null);
                    return true;
                }
                if (Equals(Current, value))
                    return false;
                Current = value;
                return true;
            }

            internal void Accept()
            {
                Original = Current;
                (Current as IEditable)?.AcceptChanges();
            }

            /// <summary>Restores the original value; true when that changed the value.</summary>
            internal bool Reject()
            {
                var changed = !Equals(Original, Current);
                Current = Original;
                (Current as IEditable)?.RejectChanges();
                return changed;
            }
        }

        /// <summary>Only the abstract members are implemented; the class's own overrides stay.</summary>
        private sealed class AbstractMembersHook : IProxyGenerationHook
        {
            public void MethodsInspected()
            {
            }

            public void NonProxyableMemberNotification(Type type, MemberInfo memberInfo)
            {
            }

            public bool ShouldInterceptMethod(Type type, MethodInfo methodInfo)
            {
                return methodInfo.IsAbstract;
            }
        }
    }
}
