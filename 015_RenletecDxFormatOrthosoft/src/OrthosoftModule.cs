/*
 * Registers one OrthosoftParser with the DryIoc container through a delegate that hands it the
 * module's container. It then maps the three exchange interfaces onto that registration, so
 * resolving any of them yields the parser.
 */
using Prism.DryIoc;

using Renletec.DAL.Services;

namespace Renletec.DxFormat.Orthosoft {
    [Prism.Modularity.Module(ModuleName = "mmOrthosoft DX format", OnDemand = false)]
    public sealed class OrthosoftModule : Renletec.Common.Prism.RenletecModule {

        public override void RegisterTypes(Prism.Ioc.IContainerRegistry containerRegistry) {
            base.RegisterTypes(containerRegistry);

            var container = containerRegistry.GetContainer();
            container.RegisterDelegate<OrthosoftParser>(_ => new OrthosoftParser { Container = base.Container });
            container.RegisterMapping<IExchangeFormat, OrthosoftParser>();
            container.RegisterMapping<IExchangeFormatReader, OrthosoftParser>();
            container.RegisterMapping<IExchangeImportExtension, OrthosoftParser>();
        }
    }
}
