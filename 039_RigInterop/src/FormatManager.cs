using System;
using System.Collections.Generic;
using System.Linq;

namespace Rig.Interop
{
    /// <summary>
    /// Abstract class that can be implemented to provide a interface for different
    /// plug-in managers.
    /// </summary>
    public abstract class FormatManager<T> : InteropObject where T : FormatParserFactory
    {
        /// <summary>
        /// Initialization of the plug-in manager.
        /// </summary>
        public abstract void Initialize();

        /// <summary>
        /// Factories provided by the plug-in manager, if any.
        /// </summary>
        protected readonly List<T> m_factories = new List<T>();

        /// <summary>
        /// Constructor for a plug-in manager.
        /// </summary>
        protected FormatManager()
        {
            // Subscribes to a static event. The static event keeps this manager alive until it is
            // unsubscribed.
            PluginManager.ManagerStateChanged += OnPluginManagerStateChanged;
        }

        /// <summary>
        /// Gets all available parser information.
        /// </summary>
        public IEnumerable<T> Factories { get { return m_factories; } }

        /// <summary>
        /// Register for parser type by human readable type name.
        /// </summary>
        public T this[string typeName]
        {
            get
            {
                // The match is exact, using ordinal comparison that is case sensitive. If several
                // factories share a type name, the first registered one wins.
                var result = m_factories.Where(f => f.TypeName.Equals(typeName, StringComparison.Ordinal)).FirstOrDefault();
                if (result == null)
                {
                    // Throws when the name is missing, so callers cannot tell "not loaded" from
                    // "unknown" by a null result.
                    throw new System.Collections.Generic.KeyNotFoundException();
                }
                return result;
            }
        }

        /// <summary>
        /// Release all managed resources.
        /// </summary>
        protected void ReleaseFactories()
        {
            // Each factory is disposed before the list is cleared, so no disposed factory stays
            // reachable through Factories.
            foreach (var factory in m_factories)
            {
                factory.Dispose();
            }
            m_factories.Clear();
        }

        /// <summary>
        /// Dispose method that disposes all managed and native resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseFactories();
            }
        }

        /// <summary>
        /// Event handler that gets the main manager state change notification.
        /// </summary>
        private void OnPluginManagerStateChanged(object sender, ManagerStateEventArgs e)
        {
            // When the plug-in manager goes away, the factories are dropped, because their COM
            // pointers would become unusable. Initialize must run again to fill the list.
            if(!e.ManagerAvalibale)
            {
                ReleaseFactories();
            }
        }
    }
}
