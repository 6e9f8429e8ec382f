/*
 * Registers the three exchange parsers with the DryIoc container. Each one is built by a delegate
 * that gives the new parser the module's Container. Each parser is then mapped to IExchangeFormat,
 * IExchangeFormatReader and IExchangeImportExtension, so resolving any of these interfaces can
 * yield each of the three formats.
 */
using Prism.DryIoc;
using DryIoc;
using Renletec.DAL.Services;
using Renletec.Common.Prism;
using Prism.Ioc;

namespace Renletec.DxFormat.Renrotor {
  [Prism.Modularity.Module(ModuleName = "Renrotor DX format", OnDemand = false)]
  public class RenrotorFormatModule : RenletecModule {
    public override void RegisterTypes(IContainerRegistry containerRegistry) {
      base.RegisterTypes(containerRegistry);

      var container = containerRegistry.GetContainer();

      container.RegisterDelegate<RenrotorFormatParser>(
        ctx => new RenrotorFormatParser {
          Container = this.Container
        });

      container.RegisterDelegate<PaedusFormatParser>(
        ctx => new PaedusFormatParser {
          Container = this.Container
        });

      container.RegisterDelegate<RenletecTextFormatParser>(
        ctx => new RenletecTextFormatParser {
          Container = this.Container
        });

      // Each mapping points an interface at a concrete parser registration, so the delegate
      // registrations above have to come first.
      container.RegisterMapping<IExchangeFormat, RenrotorFormatParser>();
      container.RegisterMapping<IExchangeFormatReader, RenrotorFormatParser>();
      container.RegisterMapping<IExchangeImportExtension, RenrotorFormatParser>();

      container.RegisterMapping<IExchangeFormat, PaedusFormatParser>();
      container.RegisterMapping<IExchangeFormatReader, PaedusFormatParser>();
      container.RegisterMapping<IExchangeImportExtension, PaedusFormatParser>();

      container.RegisterMapping<IExchangeFormat, RenletecTextFormatParser>();
      container.RegisterMapping<IExchangeFormatReader, RenletecTextFormatParser>();
      container.RegisterMapping<IExchangeImportExtension, RenletecTextFormatParser>();
    }
  }
}
