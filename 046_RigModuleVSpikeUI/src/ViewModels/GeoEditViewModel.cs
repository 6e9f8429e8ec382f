/*
 * View model for the geometry import dialog. LoadGeometry asks for a file, reads it into MeshModel
 * on a worker thread, and then FinishLoad either applies the VSpike settings to the mesh or ends
 * the dialog with an error. In foam mode Measure starts the cutter tool, and the finished cutter
 * cycle calls SaveMeasurement; otherwise Measure saves at once. SaveMeasurement writes the mesh
 * with the export format and passes the data to the device. Commands are registered by name, and
 * IsBusy and the current tool decide whether Measure and Load can run.
 */
namespace Rig.Module.VSpike.UI.ViewModels {
    using BLToolkit.Mapping;
    using Renletec.Common.Prism.Interactivity;
    using Renletec.Common.Resources;
    using Renletec.Common.Utility;
    using Microsoft.Win32;
    using Prism.Commands;
    using Rig.GeoExchange;
    using Rig.Interop;
    using Rig.Interop.Com;
    using Rig.Module.VSpike.UI.Com;
    using Rig.Module.VSpike.UI.Resources;
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Linq.Expressions;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media.Media3D;

    internal class GeoEditViewModel : GeoImportViewModel {
        public GeoEditViewModel(IVSpike device, Renletec.Common.Prism.Services.IInteractivityService interactivityService, Renletec.Common.Prism.Services.IApplicationService appService,
                                GeoFormatFactory formatFactory, ImportParamsViewModel paramsModel) : base(new MeshImportModel(), interactivityService) {
            m_device = device;
            m_appService = appService;

            m_formatFactory = formatFactory;
            m_paramsModel = paramsModel;
            // The settings are loaded here so that LoadGeometry can read Folder before the
            // settings dialog has ever been shown.
            m_paramsModel.Load();

            ViewDirection = ViewDirection.kFront;

            // Each command is stored under a name constant, and the command properties below look
            // it up by the same constant.
            CommandManager.RegisterCommand(kCmdMeasure, new DelegateCommand(OnMeasureExecute, OnMeasureCanExecute));
            CommandManager.RegisterCommand(kCmdToggleView, new DelegateCommand<ViewDirection?>(OnToggleViewExecute, OnToggleViewCanExecute));
            CommandManager.RegisterCommand(kCmdSettings, new DelegateCommand(OnShowSettings));
            CommandManager.RegisterCommand(kCmdLoad, new DelegateCommand(OnLoadExecute, OnLoadCanExecute));
        }

        public ICommand ToggleViewCommand {
            get {
                return CommandManager[kCmdToggleView];
            }
        }

        public ICommand MeasureCommand {
            get {
                return CommandManager[kCmdMeasure];
            }
        }

        public ICommand SettingsCommand {
            get {
                return CommandManager[kCmdSettings];
            }
        }

        public ICommand LoadCommand {
            get {
                return CommandManager[kCmdLoad];
            }
        }

        public InteractionRequest ToggleViewRequest {
            get {
                return m_reqToggleView;
            }
        }

        public DialogRequest ShowSettingsRequest {
            get {
                return m_reqShowSettings;
            }
        }

        public ViewDirection ViewDirection { get; private set; }

        public string FilePath { get; private set; }

        public Task<bool> LoadGeometry() {
            var baseFolder = m_paramsModel.Settings.Folder;
            if (string.IsNullOrEmpty(baseFolder)) {
                baseFolder = VSpikeSettings.GetDefaultFolder(m_appService);
            }
            // The folder is prepared before the open-file dialog starts in it.
            baseFolder.EnsureDirectory();

            // Item1 of the result supplies the reader and Item2 is the file path. A null result
            // returns an already completed false task instead of null.
            var openResult = Rig.GeoExchange.ImportHelper.OpenFileForImport(baseFolder, Interactivity);
            if (openResult is null) {
                return Task.FromResult(false);
            }

            Interactivity.SafeShowPopup(Renletec.Common.Resources.Messages.ID_MSG_LOADING);
            IsBusy = true;
            Message = Renletec.Common.Resources.Messages.ID_MSG_LOADING;
            // The busy state and loading message are set on the calling thread before the worker
            // starts, and the active tool is reset before the mesh is replaced.
            MeshModel.ResetCurrentTool();
            // Every exception is caught inside the worker. The task therefore ends with false
            // instead of faulting, and FinishLoad reports the error.
            return Task.Run(() => {
                try {
                    using (Stream dataStream = new FileStream(openResult.Item2, FileMode.Open, FileAccess.Read)) {
                        using (GeoFormatReader reader = openResult.Item1.CreateReader(dataStream)) {
                            // Reset clears the previous mesh so that Load does not add to it.
                            MeshModel.Reset();
                            MeshModel.Load(reader);

                            // The settings are reloaded so that FinishLoad applies the stored
                            // values to the new mesh.
                            m_paramsModel.Load();
                            SaveResetParams();
                        }
                    }
                    // FilePath changes only after a successful read. After a failure it keeps the
                    // previous path.
                    FilePath = openResult.Item2;
                    NotifyPropertyChanged(kFilePathArgs);

                    FinishLoad(null);
                    return true;
                }
                catch (Exception err) {
                    FinishLoad(err);
                    return false;
                }
            });
        }

        private bool OnMeasureCanExecute() {
            // Measure is off while busy, or when the host was not an IVSpike.
            return !IsBusy && m_device is not null;
        }

        /// <summary>
        /// This is async void, so SaveMeasurement catches its own exceptions.
        /// </summary>
        private async void OnMeasureExecute() {
            // In foam mode the cutter is enabled and selected, and the data is saved later, when
            // the cutter cycle finishes in OnToolCycleFinished.
            if (m_paramsModel.Settings.IsFoam) {
                MeshModel.Properties.Value<bool>("mesh/cutter/enable", true);
                OnSwitchToolExecute(ToolId.Cutter);
            }
            else {
                MeshModel.Properties.Value<bool>("mesh/cutter/enable", false);
                await SaveMeasurement();
            }
        }

        private bool OnToggleViewCanExecute(ViewDirection? direction) {
            // A null parameter disables the command, and the execute method relies on that check
            // when it reads direction.Value.
            return direction.HasValue;
        }

        private void OnToggleViewExecute(ViewDirection? direction) {
            m_reqToggleView.ExecuteRequest(direction.Value);
            ViewDirection = direction.Value;
            NotifyPropertyChanged(kViewDirectionArgs);
        }

        protected override void OnSwitchToolExecute(ToolId? toolId) {
            if (toolId.Value == ToolId.CutPoints) {
                Interactivity.SafeShowPopup(Resources.Messages.ID_MSG_3POINT);
            }
            else if (toolId.Value == ToolId.Cutter) {
                Interactivity.SafeShowPopup(Resources.Messages.ID_MSG_MEASURE_FOAM);
            }
            base.OnSwitchToolExecute(toolId);

            // Load depends on the current tool, so CanExecute is refreshed after each switch.
            CommandManager.RaiseCanExecuteChanged();
        }

        protected override void OnCancelToolExecute() {
            if ((int)ToolId.Cutter == CurrentTool.Value) {
                Interactivity.SafeShowPopup(Resources.Messages.ID_MSG_MEASURE_CANCELED);
            }
            base.OnCancelToolExecute();
        }

        protected override void OnResetExecute() {
            base.OnResetExecute();

            if (!m_paramsModel.Settings.IsFoam) {
                // Outside foam mode, kFootResetRotation adds 180 to the Y angle. A ResetRotation
                // of (0,10,0), for example, becomes (0,190,0).
                MeshModel.Properties.Value<Vector3D>("mesh/rotation", ResetRotation + kFootResetRotation);
            }
        }

        private void OnShowSettings() {
            m_paramsModel.Load();

            // The settings are saved and applied only when the dialog returns kYes.
            if (ResultFlags.kYes != m_reqShowSettings.ShowDialog(m_paramsModel)) {
                return;
            }

            m_paramsModel.Save();
            ApplySettings(m_paramsModel.Settings);
        }

        private bool OnLoadCanExecute() {
            // Load is off while busy or while the cutter tool is active, so a new mesh cannot
            // replace the one being cut.
            return !IsBusy && ((int)ToolId.Cutter != CurrentTool.Value);
        }

        private async void OnLoadExecute() {
            await LoadGeometry();
        }

        protected override async void OnToolCycleFinished(object sender, ToolEventArgs e) {
            if ((int)ToolId.Cutter == e.ToolId) {
                // A finished cutter cycle saves the measurement before the base class handles the
                // event.
                await SaveMeasurement();
            }
            base.OnToolCycleFinished(sender, e);
        }

        private void ApplySettings(VSpikeSettings settings) {
            MeshModel.Properties.Value<float>("mesh/scale", settings.Units.ToScaleFactor());
            // The scan box vector is ordered width, length, depth, so X holds the width and Y
            // holds the length.
            MeshModel.Properties.Value<Vector3D>("mesh/scan_box", new Vector3D(settings.ScanBoxWidth, settings.ScanBoxLength, settings.ScanBoxDepth));
            MeshModel.Properties.Value<float>("mesh/align_depth", settings.AlignDepth);
            MeshModel.Properties.Value<float>("mesh/cutter/tol", settings.CutterTolerance);
            MeshModel.Properties.Value<Vector3D>("mesh/init_pose", new Vector3D(settings.PoseX, settings.PoseY, settings.PoseZ));
            MeshModel.Properties.Value<bool>("mesh/up_raycast", settings.IsFoam);

            // Only Y of the current rotation is replaced, and X and Z are kept. With
            // ResetRotation.Y of 10, foam mode gives 10 and foot mode gives 190.
            Vector3D rotation = MeshModel.Properties.Value<Vector3D>("mesh/rotation");
            if (settings.IsFoam) {
                rotation.Y = ResetRotation.Y;
            }
            else {
                rotation.Y = ResetRotation.Y + kFootResetRotation.Y;
            }
            MeshModel.Properties.Value<Vector3D>("mesh/rotation", rotation);

            // The position takes the pose offsets; the pose itself went to mesh/init_pose.
            MeshModel.Properties.Value("mesh/position", new Vector3D(settings.PoseOffsetX, settings.PoseOffsetY, settings.PoseOffsetZ));
        }

        private async Task SaveMeasurement() {
            try {
                Interactivity.SafeShowPopup(Resources.Messages.ID_MSG_MEASURE);
                Message = Resources.Messages.ID_MSG_MEASURE;
                IsBusy = true;
                // The writer is disposed before the stream is rewound to 0 and handed to the
                // device. The stream is disposed once dataReady returns.
                await Task.Run(() => {
                    using (MemoryStream dataStream = new MemoryStream()) {
                        using (GeoFormatWriter writer = m_formatFactory.CreateWriter(dataStream)) {
                            MeshModel.Save(writer);
                        }
                        dataStream.Position = 0;

                        m_device.dataReady(new StreamAdaptor(dataStream), m_formatFactory.TypeName);
                    }
                });
                IsBusy = false;
            }
            catch (Exception err) {
                IsBusy = false;
                Interactivity.SafeShowMessage(Rig.Module.VSpike.UI.Resources.Messages.ID_E_SAVE, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, err);
            }
        }

        private void FinishLoad(Exception err) {
            // FinishLoad is called from LoadGeometry's worker thread. The state and view updates
            // run through ExecuteSyncAction rather than directly on that thread.
            ExecuteSyncAction(() => {
                IsBusy = false;

                if (err is not null) {
                    // On failure the dialog is ended with kNone before the error message appears.
                    EndDialog(ResultFlags.kNone);
                    Interactivity.ShowMessage(Rig.Module.VSpike.UI.Resources.Messages.ID_E_LOAD, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, err);
                }
                else {
                    ApplySettings(m_paramsModel.Settings);
                }
            });
        }

        /// <summary>
        /// These event arguments are created once and reused for every notification.
        /// </summary>
        private static readonly PropertyChangedEventArgs kViewDirectionArgs = PropertyExtensions.CreateEventArgs<GeoEditViewModel>(m => m.ViewDirection);
        private static readonly PropertyChangedEventArgs kFilePathArgs = PropertyExtensions.CreateEventArgs<GeoEditViewModel>(m => m.FilePath);

        private static readonly Vector3D kFootResetRotation = new Vector3D(0, 180, 0);

        private const string kCmdMeasure = "Measure";
        private const string kCmdToggleView = "ToggleView";
        private const string kCmdSettings = "Settings";
        private const string kCmdLoad = "Load";

        private readonly ImportParamsViewModel m_paramsModel;

        private readonly Renletec.Common.Prism.Services.IApplicationService m_appService;
        private readonly IVSpike m_device;
        private readonly GeoFormatFactory m_formatFactory;
        private readonly InteractionRequest m_reqToggleView = new InteractionRequest();
        private readonly DialogRequest m_reqShowSettings = new DialogRequest();
    }
}
