/*
 * Looks up named native properties and wraps each one in the managed class registered for the
 * requested type. A static registry maps a property type to a closed FromPointer factory and the
 * native interface type. The static constructor fills that registry from the assembly's
 * RigPropertyAttribute entries. Find asks the native manager for a pointer and then invokes the
 * factory by reflection.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;


namespace Rig.Interop.Core
{
    public sealed class PropertyManager : ComObject
    {
        public StringReadonlyCollection GetPropertyNames()
        {
            var namesInternal = GetComInterface<IPropertyManager>().EnumeratePropertyNames();
            if (namesInternal == null)
            {
                throw new InvalidComObjectException();
            }

            return FromRCW<StringReadonlyCollection>(namesInternal);
        }


        public T Find<T>(string propertyName) where T : Property
        {
            var valueType = typeof(T);
            // T must match a registered property type exactly; a subclass or base of a registered
            // type is not found.
            if (!m_registry.TryGetValue(valueType, out var entry))
            {
                throw new InvalidCastException("Unknown property type");
            }

            var iface = GetComInterface<IPropertyManager>().FindProperty(propertyName);
            // A zero pointer means the native manager does not know the name.
            if (iface == IntPtr.Zero)
            {
                throw new KeyNotFoundException();
            }

            try
            {
                return (T)entry.Item1.Invoke(null, new object[] { iface, entry.Item2 });
            }
            catch (TargetInvocationException ex)
            {
                // Reflection wraps exceptions thrown by the factory, so the inner exception is
                // rethrown to give callers the original exception type.
                if (ex.InnerException != null)
                    throw ex.InnerException;

                throw;
            }
        }


        public bool Contains(string propertyName)
        {
            return IntPtr.Zero != GetComInterface<IPropertyManager>().FindProperty(propertyName);
        }


        /// <summary>
        /// Adding the same property type twice throws ArgumentException from Dictionary.Add; the
        /// registry is static and is not locked.
        /// </summary>
        public static void Register(Type propertyType, Type instanceType, Type interfaceType)
        {
            m_registry.Add(propertyType, (FactoryMethod.MakeGenericMethod(instanceType), interfaceType));
        }


        static PropertyManager()
        {
            // Finds the public static FromPointer(IntPtr, Type) on ComObject as an open generic
            // method, which Register then closes for each instance type. It must be set before the
            // next line registers the handlers.
            FactoryMethod = typeof(ComObject).GetMethod(nameof(FromPointer), BindingFlags.Static | BindingFlags.Public, null, new[] { typeof(IntPtr), typeof(Type) }, null);
            PropertyManagerExtensions.RegisterPropertyHandlers(Assembly.GetExecutingAssembly());
        }


        [Guid("3f9658bf-0aa2-4f58-ac31-cc92a226017c")]
        [ComImport]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        internal interface IPropertyManager
        {
            [MethodImpl(MethodImplOptions.PreserveSig)]
            IntPtr FindProperty([MarshalAs(UnmanagedType.LPWStr), In] string name);


            StringReadonlyCollection.IStringReadonlyCollection EnumeratePropertyNames();
        }


        private static readonly MethodInfo FactoryMethod;


        private static readonly Dictionary<Type, (MethodInfo, Type)> m_registry = new Dictionary<Type, (MethodInfo, Type)>();


        public PropertyManager()
        {
        }
    }
}
