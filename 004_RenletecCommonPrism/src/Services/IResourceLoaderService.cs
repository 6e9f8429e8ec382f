/*
 * Loads resources for a given Prism module instance.
 */
namespace Renletec.Common.Prism.Services
{
    using global::Prism.Modularity;

    public interface IResourceLoaderService
    {
        void LoadResources(IModule moduleInstance);
    }
}
