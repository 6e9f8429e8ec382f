using Prism.Ioc;
using Prism.Modularity;
using Renletec.Common.Prism;
using Renletec.Common.Prism.Services;
using Renletec.Common.Utility;
using Renletec.Services;
using Rig.Interop.Resources;

namespace Renletec.LibraryBrowser
{
    /// <summary>
    /// Describes the library browser Prism module.
    /// </summary>
    [Module(ModuleName = "Library browser", OnDemand = false)]
    public class LibraryBrowserModule : RenletecModule
    {
        #region Overrides

        /// <summary>
        /// Registers the library browser.
        /// </summary>
        public override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // The base registrations are made first so this module's singleton is added on top of
            // them.
            base.RegisterTypes(containerRegistry);

            // One instance serves both ILibrarian and LibraryService, so the shutdown code
            // resolves the same browsers that callers registered.
            containerRegistry.RegisterManySingleton<LibraryService>(typeof(ILibrarian), typeof(LibraryService));
        }

        /// <summary>
        /// Called when application is closing.
        /// </summary>
        protected override void OnApplicationShutdown()
        {
            // Drop all library browsers.
            LibraryService libSvc = Container.Resolve<LibraryService>();

            // Browsers are dropped before the base shutdown runs, while user settings can still be
            // written.
            libSvc.RemoveAllBrowsers();

            base.OnApplicationShutdown();
        }

        #endregion
    }
}
