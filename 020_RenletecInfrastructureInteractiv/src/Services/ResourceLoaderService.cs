/*
 * Merges the XAML resource dictionaries named by a module's ModuleResourceAttribute entries into
 * the application's resources. A null module is ignored, and an attribute with a null or empty
 * ResourceUri is skipped.
 */
using System;
using System.Reflection;
using System.Windows;
using Renletec.Common.Prism.Services;
using Renletec.Common.Prism.Modularity;
using Prism.Modularity;
using Renletec.Style.Extensions;

namespace Renletec.Infrastructure.Interactivity.Services
{
    public sealed class ResourceLoaderService : IResourceLoaderService
    {
        public void LoadResources(IModule moduleInstance)
        {
            if (moduleInstance == null)
            {
                return;
            }
            foreach (var moduleResourceAttribute in moduleInstance.GetType().GetCustomAttributes<ModuleResourceAttribute>())
            {
                if (!String.IsNullOrEmpty(moduleResourceAttribute.ResourceUri))
                {
                    // RelativeOrAbsolute accepts both relative paths and absolute URIs. The
                    // dictionary is added only if the merged collection does not already contain
                    // an equal one.
                    Uri uri = new Uri(moduleResourceAttribute.ResourceUri, UriKind.RelativeOrAbsolute);
                    SharedResourceDictionary shared = new SharedResourceDictionary { Source = uri };
                    if (!Application.Current.Resources.MergedDictionaries.Contains(shared))
                    {
                        Application.Current.Resources.MergedDictionaries.Add(shared);
                    }
                }
            }
        }
    }
}
