// Stand-in for Prism's container abstraction and its DryIoc adapter (Prism.Core and Prism.DryIoc,
// not served by any registry here), written from the tree's callers: modules register through
// IContainerRegistry, services resolve through IContainerProvider and ContainerLocator, and
// GetContainer hands the DryIoc container to the modules that register on it directly.
using System;
using DryIoc;
using Prism.Ioc;

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        object Resolve(Type type);

        /// <summary>Resolves the registration made under <paramref name="name"/>.</summary>
        object Resolve(Type type, string name);

        bool IsRegistered(Type type);
    }

    public interface IContainerRegistry
    {
        /// <summary>Registers <paramref name="to"/> under <paramref name="name"/>; each resolve makes a new one.</summary>
        IContainerRegistry Register(Type from, Type to, string name);

        IContainerRegistry RegisterSingleton(Type from, Type to);

        /// <summary>Registers one shared instance of <paramref name="type"/> for every service type.</summary>
        IContainerRegistry RegisterManySingleton(Type type, params Type[] serviceTypes);
    }

    public interface IContainerExtension : IContainerProvider, IContainerRegistry
    {
    }

    /// <summary>The generic forms the tree calls.</summary>
    public static class ContainerExtensions
    {
        public static T Resolve<T>(this IContainerProvider provider) => (T)provider.Resolve(typeof(T));

        public static T Resolve<T>(this IContainerProvider provider, string name) => (T)provider.Resolve(typeof(T), name);

        public static bool IsRegistered<T>(this IContainerProvider provider) => provider.IsRegistered(typeof(T));

        public static IContainerRegistry RegisterSingleton<T>(this IContainerRegistry registry) => registry.RegisterSingleton(typeof(T), typeof(T));

        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom
            => registry.RegisterSingleton(typeof(TFrom), typeof(TTo));

        public static IContainerRegistry RegisterManySingleton<T>(this IContainerRegistry registry, params Type[] serviceTypes)
            => registry.RegisterManySingleton(typeof(T), serviceTypes);

        /// <summary>Registers a dialog's view under its type name (or the name given), the name the dialog service shows it by.</summary>
        public static void RegisterDialog<TView>(this IContainerRegistry registry, string name = null)
            => registry.Register(typeof(object), typeof(TView), name ?? typeof(TView).Name);
    }

    /// <summary>The application's container, for code that is not handed one.</summary>
    public static class ContainerLocator
    {
        private static IContainerExtension s_current;

        public static IContainerExtension Current => s_current;

        public static IContainerProvider Container => s_current;

        public static void SetContainerExtension(IContainerExtension container)
        {
            s_current = container;
        }
    }
}

namespace Prism.DryIoc
{
    /// <summary>Prism's container interfaces over a DryIoc container.</summary>
    public class DryIocContainerExtension : IContainerExtension
    {
        public DryIocContainerExtension()
        {
            Instance = new Container();
            Instance.RegisterDelegate(typeof(IContainerExtension), _ => this);
            Instance.RegisterDelegate(typeof(IContainerProvider), _ => this);
            Instance.RegisterDelegate(typeof(IContainerRegistry), _ => this);
            Instance.RegisterDelegate(typeof(IContainer), _ => Instance);
        }

        public IContainer Instance { get; }

        public object Resolve(Type type) => Instance.Resolve(type);

        public object Resolve(Type type, string name) => Instance.Resolve(type, name);

        public bool IsRegistered(Type type) => Instance.IsRegistered(type);

        public IContainerRegistry Register(Type from, Type to, string name)
        {
            Instance.Register(from, to, serviceKey: name);
            return this;
        }

        public IContainerRegistry RegisterSingleton(Type from, Type to)
        {
            Instance.Register(from, to, Reuse.Singleton);
            return this;
        }

        public IContainerRegistry RegisterManySingleton(Type type, params Type[] serviceTypes)
        {
            // The first service holds the singleton; the others map to that registration.
            Instance.Register(serviceTypes[0], type, Reuse.Singleton);
            for (int i = 1; i < serviceTypes.Length; i++)
            {
                Instance.RegisterMapping(serviceTypes[i], serviceTypes[0]);
            }

            return this;
        }
    }

    public static class PrismIocExtensions
    {
        /// <summary>The DryIoc container behind the registry.</summary>
        public static IContainer GetContainer(this IContainerRegistry containerRegistry)
        {
            return ((DryIocContainerExtension)containerRegistry).Instance;
        }
    }
}
