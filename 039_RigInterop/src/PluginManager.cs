/*
 * Manages the single native plugin manager for the process. CreateInstance makes it once under a
 * lock and raises the static ManagerStateChanged event with true. Dispose raises that event with
 * false before plugins are unloaded, so listeners such as overlay parsers can release their COM
 * objects first. Loading, starting and stopping plugins go straight to the native manager. Class
 * factories are reached through its optional factory interface, and native plugin state changes
 * are relayed as PluginStateChanged events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Rig.Interop.Com;

namespace Rig.Interop
{
    /// <summary>
    /// Carries the plugin name and new state from a native state-change callback.
    /// </summary>
    public class PluginManagerEventArgs : EventArgs
    {
        public PluginManagerEventArgs(string pluginName, PluginState state)
        {
            this.PluginName = pluginName;
            this.State = state;
        }

        public string PluginName
        {
            get;
            private set;
        }

        public PluginState State
        {
            get;
            private set;
        }
    }

    public sealed class PluginManager : InteropObject
    {
        private PluginManager(IPluginManager manager)
        {
            m_manager = manager;
            // The factory and event interfaces are optional. Without the factory interface, the
            // factory methods return null or throw NotImplementedException.
            m_factoryManager = manager as IFactoryManager;

            var events = manager as IPluginManagerEvents;
            if (events != null)
            {
                // The delegate is kept in a field so it stays reachable while attached and the
                // same instance can be detached in Dispose.
                m_stateDelegate = InternalPluginStateChanged;
                events.attachPluginStateChanged(m_stateDelegate);
            }
        }

        public event EventHandler<PluginManagerEventArgs> PluginStateChanged;

        public void LoadPlugin(string filePath)
        {
            m_manager.loadPlugin(filePath);
        }

        public void LoadPluginsFromFolder(string folder, bool deep = false)
        {
            m_manager.loadFromFolder(folder, deep);
        }

        public void StartPlugins()
        {
            m_manager.startPlugins();
        }

        public void StopPlugins()
        {
            m_manager.stopPlugins();
        }

        public IEnumerable<string> EnumerateClassTypeNames(FactoryClass factoryClass)
        {
            var factoryManager = this.m_factoryManager;
            if (factoryManager == null)
                return null;

            var stringIterator = factoryManager.enumTypes(factoryClass);
            if (stringIterator == null)
                return null;

            // ToArray takes a snapshot of the names, so the native iterator is not walked again
            // when callers enumerate the result.
            var enumerator = stringIterator.ToEnumerble();
            return enumerator == null ? null : enumerator.ToArray();
        }

        public IFactory GetClassFactory(FactoryClass factoryClass, string typeName)
        {
            if (m_factoryManager == null)
                throw new NotImplementedException();

            // Null, empty or whitespace type names are rejected before reaching native code.
            if (string.IsNullOrWhiteSpace(typeName))
                throw new ArgumentNullException("typeName");

            return m_factoryManager.getFactory(factoryClass, typeName);
        }

        public void RegisterClassFactory(ClassFactory factory)
        {
            if (m_factoryManager == null)
                throw new NotImplementedException();

            if (factory == null)
                throw new ArgumentNullException("factory");

            m_factoryManager.registerFactory(factory.GetNativeFactory());
        }

        public static PluginManager CreateInstance()
        {
            lock (s_instanceLock)
            {
                // Later calls return the existing instance, so the state event fires only when an
                // instance is actually created.
                if (s_pInstance != null)
                    return s_pInstance;

                IPluginManager manager;
                SafeNativeMethods.CreatePluginManager(out manager);
                s_pInstance = new PluginManager(manager);

                // The event is raised while the lock is held, after s_pInstance is set, so
                // handlers reading Current on this thread see the new instance.
                ManagerStateChanged?.Invoke(s_pInstance, new ManagerStateEventArgs(true));

                return s_pInstance;
            }
        }

        public IEnumerable<Plugin> Plugins
        {
            get
            {
                var iterator = m_manager.enumPlugins();
                if (iterator == null)
                    return null;

                var enumerator = iterator.ToEnumerable();
                return enumerator == null ? null : enumerator.ToArray();
            }
        }

        public IExtensionProvider ExtensionInterface
        {
            get { return m_manager as IExtensionProvider; }
        }

        public static PluginManager Current
        {
            get
            {
                // Returns null until CreateInstance runs, and again after Dispose.
                lock (s_instanceLock)
                    return s_pInstance;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // A second Dispose finds m_manager null and does nothing.
            if (m_manager == null)
                return;

            // Listeners are told first, while the native manager is still alive, so they can
            // release objects that came from plugins.
            ManagerStateChanged?.Invoke(s_pInstance, new ManagerStateEventArgs(false));

            // Forcing a collection and waiting for finalizers lets finalizers of unreachable
            // wrappers run before the plugins are unloaded.
            GC.Collect();
            GC.WaitForPendingFinalizers();

            m_manager.unloadPlugins();
           
            if (m_stateDelegate != null)
            {
                var events = m_manager as IPluginManagerEvents;
                if (events != null)
                    events.detachPluginStateChanged(m_stateDelegate);

                m_stateDelegate = null;
            }

            lock (s_instanceLock)
                s_pInstance = null;

            m_factoryManager = null;
            Marshal.FinalReleaseComObject(m_manager);
            m_manager = null;

            // The native side is torn down last, after the COM reference has been fully released.
            SafeNativeMethods.DestroyPluginManager();
        }

        private void InternalPluginStateChanged(IPluginManager pm, IntPtr name, PluginState state)
        {
            PluginStateChanged?.Invoke(this, new PluginManagerEventArgs(Marshal.PtrToStringUni(name), state));
        }

        public static event EventHandler<ManagerStateEventArgs> ManagerStateChanged;

        private IPluginManager m_manager;
        private IFactoryManager m_factoryManager;
        private PluginManagerDelegate m_stateDelegate;

        private static PluginManager s_pInstance = null;
        private static readonly object s_instanceLock = new Object();
    }
}
