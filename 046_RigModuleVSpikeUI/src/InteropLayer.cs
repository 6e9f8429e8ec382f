/*
 * Opens the geometry import dialog when the host calls runUI. It resolves an export format, builds
 * a GeoEditViewModel from container services and the host, starts loading geometry, and shows the
 * dialog.
 */
namespace Rig.Module.VSpike.UI {
    using Renletec.Common.Prism.Interactivity;
    using Renletec.Common.Prism.Services;
    using Prism.Ioc;
    using Rig.GeoExchange;
    using Rig.Interop;
    using Rig.Module.VSpike.UI.Com;
    using Rig.Module.VSpike.UI.ViewModels;
    using Rig.Module.VSpike.UI.Views;

    internal class InteropLayer : IVSpikeUI {
        private readonly IContainerProvider m_container;

        public InteropLayer(IContainerProvider container) {
            m_container = container;
        }

        public void runUI(object host) {
            GeoFormatFactory geoFormat = ImportHelper.ResolveExportFormat();
            // With no export format, no view model is built and no dialog is shown.
            if (geoFormat is null) {
                return;
            }

            ImportParamsViewModel importParams = m_container.Resolve<ImportParamsViewModel>();
            // If host is not an IVSpike, the `as` cast passes null, and the Measure command then
            // stays disabled.
            GeoEditViewModel geoViewModel = new GeoEditViewModel(host as IVSpike, m_container.Resolve<IInteractivityService>(), m_container.Resolve<IApplicationService>(),
                                                                 geoFormat, importParams);

            // LoadGeometry is not awaited. The dialog opens while the file is read on a worker
            // thread, and a failed load ends the dialog.
            var task = geoViewModel.LoadGeometry();
            if (task is not null) {
                geoViewModel.Interactivity.ShowDialog(Resources.Strings.ID_DLG_IMPORT, geoViewModel, typeof(GeoImportDialog));
            }
        }
    }
}
