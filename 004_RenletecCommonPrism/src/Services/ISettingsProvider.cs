/*
 * A storage back end that loads into, or saves from, a settings manager.
 */
namespace Renletec.Common.Prism.Services
{
    public interface ISettingsProvider
    {
        void Load(ISettingsManager manager);

        bool Save(ISettingsManager manager);
    }
}
