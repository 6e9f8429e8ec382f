using System;
using System.Collections.Generic;
using global::Prism.Ioc;
using Renletec.Common.Prism.Services;

namespace Renletec.Common.Prism.Modularity
{
    /// <summary>
    /// Container helpers the modules share.
    /// </summary>
    public static class IocExtensions
    {
        /// <summary>
        /// Every registration of <typeparamref name="T"/>, named ones and mappings included.
        /// </summary>
        public static IEnumerable<T> ResolveAllInstances<T>(this IContainerProvider container)
        {
            return (IEnumerable<T>)container.Resolve(typeof(IEnumerable<T>));
        }

        /// <summary>
        /// The registered <typeparamref name="T"/>, or the default when nothing is registered for it.
        /// </summary>
        public static T TryResolve<T>(this IContainerProvider container)
        {
            return container.IsRegistered<T>() ? container.Resolve<T>() : default;
        }

        /// <summary>
        /// The product the application runs as; the application service must be registered
        /// before the modules register their types.
        /// </summary>
        public static Guid GetProductID(this IContainerRegistry containerRegistry)
        {
            return ((IContainerProvider)containerRegistry).Resolve<IApplicationService>().ProductID;
        }

        /// <summary>
        /// Registers the view under its type's full name, the name a NavigationRegionView holds,
        /// so zone navigation can make it.
        /// </summary>
        public static void RegisterView<TView>(this IContainerRegistry containerRegistry)
        {
            containerRegistry.Register(typeof(object), typeof(TView), typeof(TView).ToString());
        }
    }
}
