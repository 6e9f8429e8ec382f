using Rig.Interop.Resources;

namespace Renletec.Services
{
    /// <summary>
    /// Resource library browsers by name (see <see cref="WellKnownBrowsers"/>).
    /// </summary>
    public interface ILibrarian
    {
        /// <summary>An unregistered name throws KeyNotFoundException.</summary>
        ResourceBrowser this[string browserName] { get; }

        /// <summary>Registers the browser under the name and loads the libraries of its scan locations.</summary>
        void RegisterLibraryBrowser(string browserName, LibraryBrowserRegistration regInfo);

        bool ContainsBrowser(string browserName);
    }
}
