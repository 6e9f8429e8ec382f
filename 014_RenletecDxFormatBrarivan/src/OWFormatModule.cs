/*
 * Registers the Brarivan exchange import extension with the DI container at module load, so the
 * DAL exchange code can resolve it as an IExchangeImportExtension.
 */
using DryIoc;
using Prism.DryIoc;
using Prism.Ioc;
using Prism.Modularity;
using Renletec.Common.Prism;

namespace Renletec.DxFormat.Brarivan
{
    /// <summary>
    /// DX format plugin for Brarivan
    /// </summary>
    [Module(ModuleName = "Brarivan DX format", OnDemand = false)]
    public class OWFormatModule : RenletecModule
    {
        public override void RegisterTypes( IContainerRegistry containerRegistry)
        {
            base.RegisterTypes(containerRegistry);

            // External system import extension
            containerRegistry.GetContainer().RegisterDelegate<Renletec.DAL.Services.IExchangeImportExtension>(ctx =>
            {
                // The delegate builds a new extension each time it runs and gives it the module's
                // Container, which CreateContext later uses to resolve data-access services.
                return new OWImportExtension { Container = Container };
            });
        }
    }
}
