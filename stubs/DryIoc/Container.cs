// Stand-in for the DryIoc container library (not served by any registry here), written from the
// tree's callers: the modules' RegisterTypes (011, 012, 013-016, 018, 023), which call the generic
// forms as members of the container, and Prism's container adapter. It registers types,
// delegates, mappings and initializers, keeps singletons, resolves keyed services and all
// implementations of a service, and builds concrete types through their widest resolvable
// constructor.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace DryIoc
{
    /// <summary>What a parameter gets when its service cannot be resolved.</summary>
    public enum IfUnresolved
    {
        Throw,
        ReturnDefault,
    }

    /// <summary>How long a created service lives.</summary>
    public interface IReuse
    {
    }

    public static class Reuse
    {
        /// <summary>One instance per registration, made on first resolve.</summary>
        public static readonly IReuse Singleton = new SingletonReuse();

        private sealed class SingletonReuse : IReuse
        {
        }
    }

    /// <summary>
    /// Rules for constructor parameters, chained: each <see cref="Type{T}"/> call adds a rule for
    /// the parameters of one type.
    /// </summary>
    public sealed class ParameterSelector
    {
        private readonly ParameterSelector m_previous;
        private readonly System.Type m_type;
        private readonly object m_serviceKey;
        private readonly IfUnresolved m_ifUnresolved;

        internal ParameterSelector(ParameterSelector previous, System.Type type, object serviceKey, IfUnresolved ifUnresolved)
        {
            m_previous = previous;
            m_type = type;
            m_serviceKey = serviceKey;
            m_ifUnresolved = ifUnresolved;
        }

        /// <summary>Resolves the parameters of type <typeparamref name="T"/> with the given key and fallback.</summary>
        public ParameterSelector Type<T>(object serviceKey = null, IfUnresolved ifUnresolved = IfUnresolved.Throw)
        {
            return new ParameterSelector(this, typeof(T), serviceKey, ifUnresolved);
        }

        internal bool TryGetRule(System.Type parameterType, out object serviceKey, out IfUnresolved ifUnresolved)
        {
            for (var rule = this; rule != null; rule = rule.m_previous)
            {
                if (rule.m_type == parameterType)
                {
                    serviceKey = rule.m_serviceKey;
                    ifUnresolved = rule.m_ifUnresolved;
                    return true;
                }
            }

            serviceKey = null;
            ifUnresolved = IfUnresolved.Throw;
            return false;
        }
    }

    public static class Parameters
    {
        /// <summary>The selector with no rules: every parameter is resolved by its type.</summary>
        public static readonly ParameterSelector Of = new ParameterSelector(null, null, null, IfUnresolved.Throw);

        public static ParameterSelector Type<T>(ParameterSelector source, object serviceKey = null, IfUnresolved ifUnresolved = IfUnresolved.Throw)
        {
            return source.Type<T>(serviceKey, ifUnresolved);
        }
    }

    /// <summary>How a registered type is made: its parameter rules.</summary>
    public sealed class Made
    {
        private Made(ParameterSelector parameters)
        {
            Parameters = parameters;
        }

        internal ParameterSelector Parameters { get; }

        public static implicit operator Made(ParameterSelector parameters) => new Made(parameters);
    }

    /// <summary>What a factory delegate receives to resolve other services.</summary>
    public interface IResolverContext
    {
        object Resolve(Type serviceType, object serviceKey = null, IfUnresolved ifUnresolved = IfUnresolved.Throw);
    }

    public interface IContainer : IResolverContext
    {
        void Register(Type serviceType, Type implementationType, IReuse reuse = null, Made made = null, object serviceKey = null);

        void Register<TService>(IReuse reuse = null, Made made = null);

        void RegisterDelegate(Type serviceType, Func<IResolverContext, object> factory, object serviceKey = null);

        void RegisterDelegate<TService>(Func<IResolverContext, TService> factory);

        /// <summary>Makes <paramref name="serviceType"/> also resolve to the default registration of <paramref name="registeredServiceType"/>.</summary>
        void RegisterMapping(Type serviceType, Type registeredServiceType);

        void RegisterMapping<TService, TRegisteredService>();

        /// <summary>Runs <paramref name="initialize"/> on every created instance of <typeparamref name="TTarget"/> or a type derived from it.</summary>
        void RegisterInitializer<TTarget>(Action<TTarget, IResolverContext> initialize);

        bool IsRegistered(Type serviceType);
    }

    /// <summary>
    /// Unlike DryIoc's Container, this stub does not implement IDisposable, so disposing the
    /// container never disposes the singletons it holds.
    /// </summary>
    public sealed class Container : IContainer
    {
        private readonly Dictionary<Type, List<Registration>> m_registrations = new Dictionary<Type, List<Registration>>();
        private readonly List<KeyValuePair<Type, Action<object, IResolverContext>>> m_initializers = new List<KeyValuePair<Type, Action<object, IResolverContext>>>();
        private readonly HashSet<Type> m_constructing = new HashSet<Type>();
        private readonly object m_sync = new object();

        public void Register(Type serviceType, Type implementationType, IReuse reuse = null, Made made = null, object serviceKey = null)
        {
            Add(serviceType, serviceKey, new Factory { ImplementationType = implementationType, IsSingleton = reuse != null, Parameters = made?.Parameters });
        }

        public void Register<TService>(IReuse reuse = null, Made made = null)
        {
            Register(typeof(TService), typeof(TService), reuse, made);
        }

        public void RegisterDelegate(Type serviceType, Func<IResolverContext, object> factory, object serviceKey = null)
        {
            Add(serviceType, serviceKey, new Factory { Delegate = factory });
        }

        public void RegisterDelegate<TService>(Func<IResolverContext, TService> factory)
        {
            RegisterDelegate(typeof(TService), r => factory(r));
        }

        public void RegisterMapping(Type serviceType, Type registeredServiceType)
        {
            lock (m_sync)
            {
                var factory = Find(registeredServiceType, null)
                    ?? throw new InvalidOperationException($"{registeredServiceType} is not registered, so {serviceType} cannot be mapped to it.");
                Add(serviceType, null, factory);
            }
        }

        public void RegisterMapping<TService, TRegisteredService>()
        {
            RegisterMapping(typeof(TService), typeof(TRegisteredService));
        }

        public void RegisterInitializer<TTarget>(Action<TTarget, IResolverContext> initialize)
        {
            lock (m_sync)
            {
                m_initializers.Add(new KeyValuePair<Type, Action<object, IResolverContext>>(typeof(TTarget), (o, r) => initialize((TTarget)o, r)));
            }
        }

        public bool IsRegistered(Type serviceType)
        {
            lock (m_sync)
            {
                return Find(serviceType, null) != null;
            }
        }

        public object Resolve(Type serviceType, object serviceKey = null, IfUnresolved ifUnresolved = IfUnresolved.Throw)
        {
            lock (m_sync)
            {
                var factory = Find(serviceType, serviceKey);
                if (factory != null)
                {
                    return Create(factory);
                }

                if (serviceKey == null)
                {
                    var itemType = GetItemType(serviceType);
                    if (itemType != null)
                    {
                        var items = ResolveMany(itemType).ToArray();
                        var array = Array.CreateInstance(itemType, items.Length);
                        Array.Copy(items, array, items.Length);
                        return array;
                    }

                    // Concrete types need no registration: each resolve builds a new one.
                    if (IsConstructible(serviceType))
                    {
                        // DryIoc by default throws for an unregistered concrete type, but this
                        // stub builds a new instance on every resolve with no registration.
                        return Create(new Factory { ImplementationType = serviceType });
                    }
                }

                if (ifUnresolved == IfUnresolved.ReturnDefault)
                {
                    return serviceType.IsValueType ? Activator.CreateInstance(serviceType) : null;
                }

                throw new InvalidOperationException($"Unable to resolve {serviceType}" + (serviceKey == null ? "." : $" with key \"{serviceKey}\"."));
            }
        }

        /// <summary>Every registration of the service, keyed ones and mappings included, in registration order.</summary>
        private IEnumerable<object> ResolveMany(Type serviceType)
        {
            lock (m_sync)
            {
                return m_registrations.TryGetValue(serviceType, out var list)
                    ? list.Select(r => Create(r.Factory)).ToList()
                    : new List<object>();
            }
        }

        private void Add(Type serviceType, object serviceKey, Factory factory)
        {
            lock (m_sync)
            {
                if (!m_registrations.TryGetValue(serviceType, out var list))
                {
                    m_registrations.Add(serviceType, list = new List<Registration>());
                }

                list.Add(new Registration { Key = serviceKey, Factory = factory });
            }
        }

        /// <summary>The latest registration under the key (null: the unkeyed ones).</summary>
        private Factory Find(Type serviceType, object serviceKey)
        {
            return m_registrations.TryGetValue(serviceType, out var list)
                ? list.LastOrDefault(r => Equals(r.Key, serviceKey))?.Factory
                : null;
        }

        private object Create(Factory factory)
        {
            if (factory.IsSingleton && factory.IsCreated)
            {
                return factory.Instance;
            }

            var instance = factory.Delegate != null ? factory.Delegate(this) : Construct(factory.ImplementationType, factory.Parameters);
            if (factory.IsSingleton)
            {
                factory.Instance = instance;
                factory.IsCreated = true;
            }

            foreach (var initializer in m_initializers.ToArray())
            {
                if (initializer.Key.IsInstanceOfType(instance))
                {
                    initializer.Value(instance, this);
                }
            }

            return instance;
        }

        private object Construct(Type type, ParameterSelector parameters)
        {
            if (!m_constructing.Add(type))
            {
                throw new InvalidOperationException($"Recursive dependency on {type}.");
            }

            try
            {
                // The widest constructor whose parameters all resolve; when there is none, the
                // widest one, whose first unresolvable parameter then names what is missing.
                var constructors = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).ToList();
                // This stub picks the widest constructor whose parameters all resolve. DryIoc by
                // default expects one public constructor and throws when a type has several,
                // unless a constructor-selection rule is set.
                var constructor = constructors.FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p, parameters, new HashSet<Type> { type })))
                    ?? constructors.FirstOrDefault()
                    ?? throw new InvalidOperationException($"{type} has no public constructor.");

                var arguments = constructor.GetParameters().Select(p => ResolveParameter(p, parameters)).ToArray();
                try
                {
                    return constructor.Invoke(arguments);
                }
                catch (TargetInvocationException e)
                {
                    // The constructor's own exception, not reflection's wrapper.
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    throw;
                }
            }
            finally
            {
                m_constructing.Remove(type);
            }
        }

        private object ResolveParameter(ParameterInfo parameter, ParameterSelector parameters)
        {
            object key = null;
            var ifUnresolved = IfUnresolved.Throw;
            parameters?.TryGetRule(parameter.ParameterType, out key, out ifUnresolved);
            if (!CanResolve(parameter.ParameterType, key, new HashSet<Type>()) && parameter.HasDefaultValue)
            {
                return parameter.DefaultValue;
            }

            return Resolve(parameter.ParameterType, key, ifUnresolved);
        }

        private bool CanResolve(ParameterInfo parameter, ParameterSelector parameters, HashSet<Type> visiting)
        {
            object key = null;
            var ifUnresolved = IfUnresolved.Throw;
            parameters?.TryGetRule(parameter.ParameterType, out key, out ifUnresolved);
            return ifUnresolved == IfUnresolved.ReturnDefault
                || parameter.HasDefaultValue
                || CanResolve(parameter.ParameterType, key, visiting);
        }

        private bool CanResolve(Type type, object key, HashSet<Type> visiting)
        {
            if (Find(type, key) != null)
            {
                return true;
            }

            if (key != null)
            {
                return false;
            }

            if (GetItemType(type) != null)
            {
                return true;
            }

            // A type already being checked further up the path counts as unresolvable, so cycles
            // end here.
            if (!IsConstructible(type) || !visiting.Add(type))
            {
                return false;
            }

            try
            {
                return type.GetConstructors().Any(c => c.GetParameters().All(p => CanResolve(p, null, visiting)));
            }
            finally
            {
                visiting.Remove(type);
            }
        }

        private static bool IsConstructible(Type type)
        {
            return type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters
                && type != typeof(string) && !typeof(Delegate).IsAssignableFrom(type);
        }

        /// <summary>The item type of T[] or IEnumerable&lt;T&gt;, which resolve to every registration of T.</summary>
        private static Type GetItemType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetElementType();
            }

            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>)
                ? type.GetGenericArguments()[0]
                : null;
        }

        private sealed class Factory
        {
            public Type ImplementationType;
            public Func<IResolverContext, object> Delegate;
            public ParameterSelector Parameters;
            public bool IsSingleton;
            public bool IsCreated;
            public object Instance;
        }

        private sealed class Registration
        {
            public object Key;
            public Factory Factory;
        }
    }
}
