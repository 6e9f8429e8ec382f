/*
 * Registers the Cosinos and Baumewerd parsers with the DryIoc container behind the Prism registry.
 */
using DryIoc;
using Renletec.Common.Prism;
using Renletec.DxFormat.Cosinos;
using Prism.DryIoc;
using Prism.Modularity;

namespace Renletec.DxFormat.Cosinos
{
   [Module(ModuleName = ("COSINOS ORTHOCalc DX format"), OnDemand = false)]
   public class CosinosFormatModule : RenletecModule
   {
      public override void RegisterTypes(Prism.Ioc.IContainerRegistry containerRegistry)
      {
         base.RegisterTypes(containerRegistry);

         var dryContainer = containerRegistry.GetContainer();
         // Each parser is built through a delegate so its Container property is set; CreateContext
         // needs it to resolve data services.
         dryContainer.RegisterDelegate(_ => new CosinosFormatParser { Container = Container });
         dryContainer.RegisterDelegate(_ => new BaumewerdFormatParser { Container = Container });

         // The three exchange interfaces are mapped to each parser's registration, so callers can
         // reach a parser through any of them.
         dryContainer.RegisterMapping<DAL.Services.IExchangeFormat, CosinosFormatParser>();
         dryContainer.RegisterMapping<DAL.Services.IExchangeFormatReader, CosinosFormatParser>();
         dryContainer.RegisterMapping<DAL.Services.IExchangeImportExtension, CosinosFormatParser>();

         dryContainer.RegisterMapping<DAL.Services.IExchangeFormat, BaumewerdFormatParser>();
         dryContainer.RegisterMapping<DAL.Services.IExchangeFormatReader, BaumewerdFormatParser>();
         dryContainer.RegisterMapping<DAL.Services.IExchangeImportExtension, BaumewerdFormatParser>();
      }
   }
}
