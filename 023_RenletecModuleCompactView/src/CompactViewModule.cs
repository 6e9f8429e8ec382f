/*
 * Registers the compact client, order and production views and their view models, then places them
 * into navigation zones and adds quick-action shortcuts, using a different view set for each
 * product edition. RegisterTypes chooses the set from the registry's product ID and binds each
 * view to a singleton view model, several of which receive a keyed IEntityEditor.
 * InitializeNavigation later reads the product ID from AppService and registers shared
 * NavigationRegionView descriptors into zone regions. Both methods branch on the product ID, so
 * each view placed in a zone for an edition has a type that RegisterTypes registered for that
 * edition. GetPortfolioKey gives the views a settings key per zone for saving and loading their
 * expander state.
 */
namespace Renletec.Module.CompactView
{
    using System.Windows.Input;

    using DryIoc;

    using Renletec.Common.Prism;
    using Renletec.Common.Prism.Modularity;
    using Renletec.Common.Prism.Services;
    using Renletec.Infrastructure;
    using Renletec.Infrastructure.Interactivity.Accessibility;
    using Renletec.Infrastructure.Interactivity.Extensions;
    using Renletec.Module.CompactView.Resources;
    using Renletec.Module.CompactView.ViewModels;
    using Renletec.Module.CompactView.Views;
    using Renletec.Module.CompactView.Views.CommandBar;
    using Renletec.Services;

    using Prism.DryIoc;
    using Prism.Ioc;
    using Prism.Modularity;
    using Prism.Mvvm;

    /// <summary>
    /// Represents module with compact views.
    /// </summary>
    [global::Prism.Modularity.Module(ModuleName = "Compact view module")]
    [Renletec.Common.Prism.Modularity.ModuleResourceAttribute("/Renletec.Module.CompactView;Component/Views/OrderCompactView.xaml")]
    public class CompactViewModule : RenletecInteractiveModule
    {
        #region cosntructors
        /// <summary>
        /// Initializes a new instance of the <see cref="CompactViewModule"/> class.
        /// </summary>
        public CompactViewModule()
        {
        }
        #endregion

        #region implements IModule

        /// <summary>
        /// Method for register all types included in this module using DI container.
        /// </summary>
        /// <param name="containerRegistry">DI container that should be used for registration</param>
        /// <remarks>
        /// Should be overriden in descendant class
        /// </remarks>
        public override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Base registrations run first, and this module's registrations are added after them.
            base.RegisterTypes(containerRegistry);
            // The view model is a singleton and is mapped to both ID views below, so ClientIDView
            // and OrderIDView get the same instance when their view models are resolved from the
            // container.
            containerRegistry.RegisterSingleton<LightIDViewModel>();
            
            // These three views are registered for every edition because both navigation branches
            // place the ID views and the portfolio caption view.
            containerRegistry.RegisterView<ClientIDView>();
            containerRegistry.RegisterView<OrderIDView>();
            containerRegistry.RegisterView<ClientPortfolioCaptionView>();

            ViewModelLocationProvider.Register<ClientIDView, LightIDViewModel>();
            ViewModelLocationProvider.Register<OrderIDView, LightIDViewModel>();

            // The DryIoc container is fetched directly because the keyed-parameter registrations
            // below use DryIoc's Reuse and Parameters options through container.Register.
            var container = containerRegistry.GetContainer();

            // Only the edition whose ID equals TaltefenSE takes the else branch; every other
            // product ID, including Taltefen, gets the full set of compact views and view
            // models.
            if (Renletec.Common.Params.Products.Guids.TaltefenSE != containerRegistry.GetProductID())
            {
                containerRegistry.RegisterView<ClientCompactView>();
                containerRegistry.RegisterView<OrdersBrowserView>();
                containerRegistry.RegisterView<OrderCompactView>();
                containerRegistry.RegisterView<ProductionsBrowserView>();
                containerRegistry.RegisterView<ClientCompactOperationsView>();
                // Parameters.Type<IEntityEditor> with serviceKey makes any IEntityEditor
                // constructor parameter resolve the service registered under "ClientEditor", so
                // resolving this view model depends on a service being registered under that key.
                container.Register<ClientCompactViewModel>(Reuse.Singleton, made: Parameters.Type<IEntityEditor>(Parameters.Of, serviceKey: "ClientEditor"));
                container.Register<OrdersBrowserViewModel>(Reuse.Singleton, made: Parameters.Type<IEntityEditor>(Parameters.Of, serviceKey: "OrderEditor"));
                // The orders browser and the order compact view models both ask for the
                // "OrderEditor" service, while the productions browser on the next line asks for
                // "ProductionEditor".
                container.Register<OrderCompactViewModel>(Reuse.Singleton, made: Parameters.Type<IEntityEditor>(Parameters.Of, serviceKey: "OrderEditor"));
                container.Register<ProductionsBrowserViewModel>(Reuse.Singleton, made: Parameters.Type<IEntityEditor>(Parameters.Of, serviceKey: "ProductionEditor"));
                ViewModelLocationProvider.Register<ClientCompactView, ClientCompactViewModel>();
                ViewModelLocationProvider.Register<OrdersBrowserView, OrdersBrowserViewModel>();
                ViewModelLocationProvider.Register<OrderCompactView, OrderCompactViewModel>();
                ViewModelLocationProvider.Register<ProductionsBrowserView, ProductionsBrowserViewModel>();
                // The operations view is bound to the same singleton ClientCompactViewModel as
                // ClientCompactView, so the command bar and the client panel share one state.
                ViewModelLocationProvider.Register<ClientCompactOperationsView, ClientCompactViewModel>();
            }
            else
            {
                containerRegistry.RegisterView<ClientCompactEditorView>();
                containerRegistry.RegisterView<ClientNameView>();
                containerRegistry.RegisterView<OrdersBrowserSEView>();
                container.Register<ClientCompactEditorViewModel>(Reuse.Singleton, made: Parameters.Type<IEntityEditor>(Parameters.Of, serviceKey: "ClientEditor"));
                container.Register<OrdersBrowserSEViewModel>(Reuse.Singleton, made: Parameters.Type<IEntityEditor>(Parameters.Of, serviceKey: "OrderEditor"));
                ViewModelLocationProvider.Register<ClientCompactEditorView, ClientCompactEditorViewModel>();
                // ClientNameView shares the ClientCompactEditorViewModel singleton with the editor
                // view, so the name shown follows the client being edited.
                ViewModelLocationProvider.Register<ClientNameView, ClientCompactEditorViewModel>();
                ViewModelLocationProvider.Register<OrdersBrowserSEView, OrdersBrowserSEViewModel>();
            }
        }
        #endregion

        #region protected methods

        /// <summary>
        /// Initializes the navigation.
        /// </summary>
        protected override void InitializeNavigation()
        {
            // Base navigation setup runs before any views are placed into zones.
            base.InitializeNavigation();
            // Views are placed only for Taltefen and TaltefenSE; any other product ID reaches
            // the shortcut section without any zone views registered here.
            if (this.AppService.ProductID == Renletec.Common.Params.Products.Guids.Taltefen)
            {
                // The same tool panels and portfolio caption go into each of these four zones. If
                // the indexer yields null for a zone, the helper returns without registering
                // anything.
                this.RegisterProtfolioViewsInZone(this.NavigationService["SearchZone"]);
                this.RegisterProtfolioViewsInZone(this.NavigationService["ClientZone"]);
                this.RegisterProtfolioViewsInZone(this.NavigationService["OrderZone"]);
                this.RegisterProtfolioViewsInZone(this.NavigationService["ProductionZone"]);

                // The static kClientIdView descriptor is one object registered into the infobar
                // region of several zones.
                this.NavigationService["ClientZone"]["renletec://shell/workspace/infobar"].RegisterView(kClientIdView);
                this.NavigationService["OrderZone"]["renletec://shell/workspace/infobar"].RegisterView(kClientIdView);
                // The modeller zone gets both ID views in its infobar and the client and order
                // panels in its tools region. Both panels use "ModellerZone" to choose a different
                // default expander state.
                var modellerZone = this.NavigationService["ModellerZone"];
                modellerZone["renletec://shell/workspace/infobar"].RegisterView(kClientIdView);
                modellerZone["renletec://shell/workspace/infobar"].RegisterView(kOrderIdView);
                modellerZone["renletec://shell/tools/main"].RegisterView(kClientCompactView);
                // OrderCompactView is placed only here, so it is given a new descriptor instead of
                // a shared static field.
                modellerZone["renletec://shell/tools/main"].RegisterView(new NavigationRegionView(typeof(OrderCompactView)));
                var productionZone = this.NavigationService["ProductionZone"];
                productionZone["renletec://shell/workspace/infobar"].RegisterView(kClientIdView);
                productionZone["renletec://shell/workspace/infobar"].RegisterView(kOrderIdView);

                // The operations view is placed only in the search zone's command bar.
                this.NavigationService["SearchZone"]["renletec://shell/workspace/commandbar"].RegisterView(new NavigationRegionView(typeof(ClientCompactOperationsView)));
            }
            else if (this.AppService.ProductID == Renletec.Common.Params.Products.Guids.TaltefenSE)
            {
                // The measurement zone receives both the info views and the portfolio views, while
                // the modeller zone below receives only the info views.
                var zone = this.NavigationService["MeasurementZone"];

                this.RegisterSEInfoViewsInZone(zone);
                this.RegisterSEPortfolioViewsInZone(zone);
                this.RegisterSEInfoViewsInZone(this.NavigationService["ModellerZone"]);
            }

            // TryResolve yields null when no key-binding service is available. In that case no
            // shortcuts are registered, and the zone views placed above stay as they are.
            var service = this.Container.TryResolve<IKeyBindingService>();
            if (service != null)
            {
                if (this.AppService.ProductID == Renletec.Common.Params.Products.Guids.Taltefen)
                {
                    // The command is given the IDs of the zones it is tied to. The client quick
                    // action lists five zones, including MeasurementZone, although the Taltefen
                    // branch places no views in that zone.
                    var command = new ShortcutZoneAwareCommand(this.NavigationService, new[] { "SearchZone", "ClientZone", "OrderZone", "ProductionZone", "MeasurementZone" });
                    service.RegisterShortcut(
                        new ShortcutKeyBinding("QuickAction.Client", command))
                    .SetGroupID("QuickAction")
                    .SetGesture(new KeyGesture(Key.K, ModifierKeys.Control))
                    .SetDisplayName(Strings.ID_SHORTCUT_QUICKCLIENT);
                }
                else
                {
                    // Is in Measurement zone
                    var command = new ShortcutZoneAwareCommand(this.NavigationService, new[] { "MeasurementZone" });
                    // Ctrl+K is bound to a different action per edition, a client quick action for
                    // Taltefen and an order copy for every other product, so the gesture never
                    // carries both bindings in one run.
                    service.RegisterShortcut(
                        new ShortcutKeyBinding("QuickAction.CopyOrder", command))
                    .SetGroupID("QuickAction")
                    .SetGesture(new KeyGesture(Key.K, ModifierKeys.Control))
                    .SetDisplayName(Strings.ID_SHORTCUT_QUICKCOPY_ORDER);
                }

                // Quick action is for Taltefen as well as Taltefen SE
                var commandOrder = new ShortcutZoneAwareCommand(this.NavigationService, new[] { "SearchZone", "ClientZone", "OrderZone", "ProductionZone", "MeasurementZone" });
                // Ctrl+A for the order quick action is registered for every product whenever the
                // key-binding service resolves. It joins the Ctrl+K binding in the "QuickAction"
                // group.
                service.RegisterShortcut(
                    new ShortcutKeyBinding("QuickAction.Order", commandOrder))
                .SetGroupID("QuickAction")
                .SetGesture(new KeyGesture(Key.A, ModifierKeys.Control))
                .SetDisplayName(Strings.ID_SHORTCUT_QUICKORDER);
            }
        }

        /// <summary>
        /// Registers portfolio views for Taltefen in given zone.
        /// </summary>
        /// <param name="zone">INavigationZone implementation.</param>
        private void RegisterProtfolioViewsInZone(INavigationZone zone)
        {
            // The null check lets callers pass a zone indexer result directly without checking it
            // first.
            if (zone == null)
            {
                return;
            }

            zone["renletec://shell/tools/main"].RegisterView(kClientCompactView);
            zone["renletec://shell/tools/main"].RegisterView(kOrdersBrowserView);
            zone["renletec://shell/tools/main"].RegisterView(kProductionsBrowserView);
            // The portfolio caption goes into the tools infobar, which is a different region from
            // the workspace infobar that holds the ID views.
            zone["renletec://shell/tools/infobar"].RegisterView(kProtfolioView);
        }

        /// <summary>
        /// Registers information views for Taltefen SE in given zone.
        /// </summary>
        /// <param name="zone">INavigationZone implementation.</param>
        private void RegisterSEInfoViewsInZone(INavigationZone zone)
        {
            // The null check lets callers pass a zone indexer result directly without checking it
            // first.
            if (zone == null)
            {
                return;
            }

            // The SE info set adds the client name view ahead of the two ID views that the
            // Taltefen path also uses.
            zone["renletec://shell/workspace/infobar"].RegisterView(kClientNameView);
            zone["renletec://shell/workspace/infobar"].RegisterView(kClientIdView);
            zone["renletec://shell/workspace/infobar"].RegisterView(kOrderIdView);
        }

        /// <summary>
        /// Registers portfolio views for Taltefen SE in given zone.
        /// </summary>
        /// <param name="zone">INavigationZone implementation.</param>
        private void RegisterSEPortfolioViewsInZone(INavigationZone zone)
        {
            if (zone == null)
            {
                return;
            }

            // These SE tool panels replace the client compact view and orders browser that the
            // Taltefen path uses. The portfolio caption is the same shared descriptor in both
            // paths.
            zone["renletec://shell/tools/main"].RegisterView(kClientCompactEditorView);
            zone["renletec://shell/tools/main"].RegisterView(kOrdersBrowserSEView);
            zone["renletec://shell/tools/infobar"].RegisterView(kProtfolioView);
        }
        #endregion

        #region private

        /// <summary>
        /// The descriptors are static readonly, so each is created once and the same object is
        /// handed to every zone that registers it.
        /// </summary>
        private static readonly NavigationRegionView kClientIdView = new NavigationRegionView(typeof(ClientIDView));
        private static readonly NavigationRegionView kOrderIdView = new NavigationRegionView(typeof(OrderIDView));
        
        private static readonly NavigationRegionView kClientCompactView = new NavigationRegionView(typeof(ClientCompactView));
        private static readonly NavigationRegionView kClientCompactEditorView = new NavigationRegionView(typeof(ClientCompactEditorView));
        private static readonly NavigationRegionView kClientNameView = new NavigationRegionView(typeof(ClientNameView));

        private static readonly NavigationRegionView kOrdersBrowserView = new NavigationRegionView(typeof(OrdersBrowserView));
        private static readonly NavigationRegionView kOrdersBrowserSEView = new NavigationRegionView(typeof(OrdersBrowserSEView));
        
        private static readonly NavigationRegionView kProductionsBrowserView = new NavigationRegionView(typeof(ProductionsBrowserView));

        private static readonly NavigationRegionView kProtfolioView = new NavigationRegionView(typeof(ClientPortfolioCaptionView));

        /// <summary>
        /// The compact views pass the zone ID they are navigating to or from, so each zone keeps a
        /// separate "Portfolio" settings key for its saved expander state.
        /// </summary>
        internal static string GetPortfolioKey(string zoneID)
        {
            return SettingsConstants.GetZoneSettingsKey(zoneID, "Portfolio");
        }
        #endregion
    }
}
