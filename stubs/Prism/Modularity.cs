// Stand-in for Prism's modularity (Prism.Core and Prism.Wpf, not served by any registry here),
// written from the tree's callers: module classes marked [Module], catalogs (the directory catalog
// scans a folder's assemblies for them), and the module manager that loads and initializes them,
// reporting each module through its events.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Prism.Ioc;

namespace Prism.Modularity
{
    public interface IModule
    {
        void RegisterTypes(IContainerRegistry containerRegistry);

        void OnInitialized(IContainerProvider containerProvider);
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ModuleAttribute : Attribute
    {
        public string ModuleName { get; set; }

        /// <summary>An on-demand module is listed but not loaded at startup.</summary>
        public bool OnDemand { get; set; }
    }

    public interface IModuleInfo
    {
        string ModuleName { get; }

        /// <summary>The assembly-qualified name of the module class.</summary>
        string ModuleType { get; }

        /// <summary>The assembly file the module was found in, if any.</summary>
        string Ref { get; }

        bool OnDemand { get; }
    }

    internal sealed class ModuleInfo : IModuleInfo
    {
        public string ModuleName { get; set; }

        public string ModuleType { get; set; }

        public string Ref { get; set; }

        public bool OnDemand { get; set; }
    }

    public interface IModuleCatalog
    {
        IEnumerable<IModuleInfo> Modules { get; }

        void Initialize();
    }

    public abstract class ModuleCatalogBase : IModuleCatalog
    {
        private bool m_loaded;

        public Collection<IModuleInfo> Items { get; } = new Collection<IModuleInfo>();

        public virtual IEnumerable<IModuleInfo> Modules => Items;

        /// <summary>Fills the catalog once.</summary>
        public void Load()
        {
            if (!m_loaded)
            {
                m_loaded = true;
                InnerLoad();
            }
        }

        public virtual void Initialize() => Load();

        protected virtual void InnerLoad()
        {
        }
    }

    public class ModuleCatalog : ModuleCatalogBase
    {
    }

    /// <summary>Lists the module classes of the assemblies in <see cref="ModulePath"/>.</summary>
    public class DirectoryModuleCatalog : ModuleCatalog
    {
        public string ModulePath { get; set; }

        protected override void InnerLoad()
        {
            foreach (var file in Directory.GetFiles(ModulePath, "*.dll").OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
            {
                Assembly assembly;
                try
                {
                    // An assembly already loaded is used as it is, so its types stay the same types.
                    var name = AssemblyName.GetAssemblyName(file);
                    assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.FullName == name.FullName)
                        ?? Assembly.LoadFrom(file);
                }
                catch (BadImageFormatException)
                {
                    // Native libraries sit beside the modules.
                    continue;
                }

                foreach (var type in GetTypes(assembly))
                {
                    // The attribute is read first, so other types are never loaded to be tested.
                    var attribute = type?.GetCustomAttribute<ModuleAttribute>();
                    if (attribute != null && !type.IsAbstract && typeof(IModule).IsAssignableFrom(type))
                    {
                        Items.Add(new ModuleInfo
                        {
                            ModuleName = attribute.ModuleName ?? type.Name,
                            ModuleType = type.AssemblyQualifiedName,
                            Ref = file,
                            OnDemand = attribute.OnDemand,
                        });
                    }
                }
            }
        }

        private static Type[] GetTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types;
            }
        }
    }

    public class ModuleDownloadProgressChangedEventArgs : EventArgs
    {
        public ModuleDownloadProgressChangedEventArgs(IModuleInfo moduleInfo)
        {
            ModuleInfo = moduleInfo;
        }

        public IModuleInfo ModuleInfo { get; }
    }

    public class LoadModuleCompletedEventArgs : EventArgs
    {
        public LoadModuleCompletedEventArgs(IModuleInfo moduleInfo, Exception error)
        {
            ModuleInfo = moduleInfo;
            Error = error;
        }

        public IModuleInfo ModuleInfo { get; }

        public Exception Error { get; }

        /// <summary>Set by a handler so the manager goes on with the other modules instead of throwing.</summary>
        public bool IsErrorHandled { get; set; }
    }

    /// <summary>A module's own code failed while it registered its types or initialized.</summary>
    public class ModuleInitializeException : Exception
    {
        public ModuleInitializeException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public interface IModuleManager
    {
        event EventHandler<ModuleDownloadProgressChangedEventArgs> ModuleDownloadProgressChanged;

        event EventHandler<LoadModuleCompletedEventArgs> LoadModuleCompleted;

        /// <summary>Loads and initializes every module of the catalog that is not on demand.</summary>
        void Run();
    }

    /// <summary>
    /// Loads the catalog's modules: every module registers its types first, then every module is
    /// initialized, so a module can use what any other registered.
    /// </summary>
    public class ModuleManager : IModuleManager
    {
        private readonly IModuleCatalog m_catalog;
        private readonly IContainerExtension m_container;

        public ModuleManager(IModuleCatalog catalog, IContainerExtension container)
        {
            m_catalog = catalog;
            m_container = container;
        }

        public event EventHandler<ModuleDownloadProgressChangedEventArgs> ModuleDownloadProgressChanged;

        public event EventHandler<LoadModuleCompletedEventArgs> LoadModuleCompleted;

        public void Run()
        {
            m_catalog.Initialize();
            var registered = new List<KeyValuePair<IModuleInfo, IModule>>();
            foreach (var info in m_catalog.Modules.Where(m => !m.OnDemand).ToList())
            {
                ModuleDownloadProgressChanged?.Invoke(this, new ModuleDownloadProgressChangedEventArgs(info));

                Type type;
                try
                {
                    type = LoadType(info);
                }
                catch (Exception e)
                {
                    Complete(info, e);
                    continue;
                }

                try
                {
                    var module = (IModule)m_container.Resolve(type);
                    module.RegisterTypes(m_container);
                    registered.Add(new KeyValuePair<IModuleInfo, IModule>(info, module));
                }
                catch (Exception e)
                {
                    Complete(info, new ModuleInitializeException($"Module {info.ModuleName} failed to register its types.", e));
                }
            }

            foreach (var entry in registered)
            {
                try
                {
                    entry.Value.OnInitialized(m_container);
                }
                catch (Exception e)
                {
                    Complete(entry.Key, new ModuleInitializeException($"Module {entry.Key.ModuleName} failed to initialize.", e));
                    continue;
                }

                Complete(entry.Key, null);
            }
        }

        private static Type LoadType(IModuleInfo info)
        {
            if (string.IsNullOrEmpty(info.Ref))
            {
                return Type.GetType(info.ModuleType, true);
            }

            var typeName = info.ModuleType.Split(',')[0];
            return Assembly.LoadFrom(info.Ref).GetType(typeName, true);
        }

        private void Complete(IModuleInfo info, Exception error)
        {
            var args = new LoadModuleCompletedEventArgs(info, error);
            LoadModuleCompleted?.Invoke(this, args);
            if (error != null && !args.IsErrorHandled)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }
    }
}
