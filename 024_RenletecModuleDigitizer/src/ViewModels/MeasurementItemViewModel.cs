/*
 * Wraps one stored digitizer measurement for the UI: its entity, a source tag derived from the
 * format, a rendered preview bitmap and an STL export command. Initialize records the format and
 * returns the stream the caller writes raw data into, which is either a delete-on-close temp file
 * (when the format's caps include the Stream flag) or the entity's own data stream. ReduceGeometry
 * then converts that temp file into the native format inside the entity and disposes it. Load
 * pulls the record and its data from the measurement data service, and Save writes it back. IsBusy
 * changes re-evaluate export availability through the captured synchronization context.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Renletec.Common.Data;
using Renletec.Common.Params;
using Renletec.Common.Prism;
using Renletec.Common.Prism.Interactivity;
using Renletec.Common.Prism.Services;
using Renletec.Common.Utility;
using Renletec.DAL;
using Renletec.DAL.Models;
using Renletec.Infrastructure.Extensions;
using Renletec.Module.Digitizer.Resources;
using Rig.Interop;
using Rig.Interop.Core;
using Rig.Interop.Core.Model;
using Rig.RenderFarm;
using static Rig.Interop.Wpf.OfflineView;
using GeoFormatCaps = Rig.Interop.Com.ParserCaps;
using ObservableObject = CommunityToolkit.Mvvm.ComponentModel.ObservableObject;

namespace Renletec.Module.Digitizer.ViewModels
{
    public sealed partial class MeasurementItemViewModel : ObservableObject, IDisposable
    {
        /// <summary>
        /// Backing entity created at field initialization, so every constructor path runs InitNew
        /// on an existing instance; Uid, format, data and creation info are all read from it.
        /// </summary>
        private readonly MeasurementEntity _entity = InstanceOf<MeasurementEntity>.Create();
        private readonly ContextManager _contextManager;
        private readonly IInteractivityService _interactivityService;
        private readonly ISettingsManager _settingsManager;
        private readonly SynchronizationContext _syncContext;
        /// <summary>
        /// Owned temp stream; it is non-null only between a Stream-capable Initialize and
        /// ReduceGeometry or Dispose.
        /// </summary>
        private Stream _sourceStream;

        [ObservableProperty]
        private ShapeDesign _side = ShapeDesign.Unknown;

        [ObservableProperty]
        private bool _isBusy;

        [ObservableProperty]
        private Exception _loadError;

        /// <summary>
        /// Shared setup only; the two internal overloads below also call InitNew on the entity.
        /// </summary>
        private MeasurementItemViewModel(int number, ContextManager contextManager,
            IInteractivityService interactivityService, ISettingsManager settingsManager, SynchronizationContext syncContext)
        {
            Number = number;
            _contextManager = contextManager;
            _interactivityService = interactivityService;
            _settingsManager = settingsManager;
            _syncContext = syncContext;
        }

        internal MeasurementItemViewModel(int number, Guid uidClient, ContextManager contextManager, IInteractivityService interactivityService,
            ISettingsManager settingsManager, SynchronizationContext syncContext)
            : this(number, contextManager, interactivityService, settingsManager, syncContext)
        {
            _entity.InitNew(uidClient);
        }

        internal MeasurementItemViewModel(int number, MeasurementItem measurement, ContextManager contextManager,
            IInteractivityService interactivityService, ISettingsManager settingsManager, SynchronizationContext syncContext)
            : this(number, contextManager, interactivityService, settingsManager, syncContext)
        {
            // Copies the Uid and creation date from the list item so that Load can later fetch
            // this exact record; user and machine stay null.
            _entity.InitNew(measurement.UidClient);
            _entity.Uid = measurement.Uid;
            _entity.CreationInfo.SetCreation(null, null, measurement.CreationDate);
        }

        public Guid Uid => _entity.Uid;

        public int Number { get; }

        public DateTime? CreationDate => _entity.CreationInfo.CreationDate;

        public System.Windows.Media.Imaging.BitmapSource Preview { get; private set; }

        /// <summary>
        /// Any format not listed, including the native_20 format written by ReduceGeometry, maps to
        /// Unknown.
        /// </summary>
        public SourceTag Tag => _entity.Format switch
        {
            "rig://format/spike_s1" => SourceTag.Spike,
            "rig://format/kobra" => SourceTag.Kobra,
            "rig://format/rsscan/stl" => SourceTag.Elinvision,
            _ => SourceTag.Unknown
        };

        internal IGeometryData GeometryData => _entity;

        internal Stream Initialize(string format)
        {
            _entity.Format = format;
            // Tag is computed from Format rather than generated, so its change is raised by hand.
            OnPropertyChanged(nameof(Tag));

            Stream sourceStream;
            var capabilityOfSource = GeoFormatManager.Current[format].Caps;
            // Stream-capable formats write into a temp file so the raw input can be converted
            // later; other formats write straight into the entity data.
            if ((capabilityOfSource & GeoFormatCaps.Stream) != 0)
            {
                var tempFileName = PathExtensions.Combine(_contextManager.AppService.TempFolder, $"{Guid.NewGuid():N}.tmp");
                PathExtensions.EnsureDirectory(_contextManager.AppService.TempFolder);
                // A GUID name with CreateNew avoids clashes; DeleteOnClose removes the file when
                // ReduceGeometry or Dispose disposes the stream.
                sourceStream = new FileStream(tempFileName, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.Read, 4096, FileOptions.DeleteOnClose);
                _sourceStream = sourceStream;
            }
            else
            {
                // _sourceStream stays null on this path, so ReduceGeometry later returns without
                // converting.
                sourceStream = _entity.Data;
            }

            return sourceStream;
        }

        internal void SetCreationInfo(string user, string machine)
        {
            _entity.CreationInfo.SetCreation(user, machine);
        }

        internal void Save()
        {
            _entity.Save(_contextManager.MeasurementDAService);
        }

        internal void Load()
        {
            _entity.Load(Uid, _contextManager.MeasurementDAService);
            _entity.LoadData(_contextManager.MeasurementDAService);
            OnPropertyChanged(nameof(Tag));
        }

        internal void ApplyTo(OrderEntity order)
        {
            // Side stays Unknown unless it has been set first.
            order.SetMeasurement(Side, _entity);
        }

        internal void CreateModel(System.Windows.Media.Color backgroundColor, System.Windows.DpiScale dpi)
        {
            using (var task = RenderTaskFactory.RenderDigitizerData(_entity.Data, _entity.Format))
            {
                task.Format = ImageFormat.Bmp;
                task.ShowControls = false;
                task.ShowGrid = false;
                task.EnableVigneting = true;

                task.SizeSource = ImageSizeSource.ViewSize;
                // The size is given in device-independent units and scaled to pixels; at 150% DPI
                // this gives 382.5 × 510.
                task.ViewSize = new System.Windows.Size(255d * dpi.DpiScaleX, 340d * dpi.DpiScaleY);
                task.BackgroundColor = backgroundColor;

                Preview = task.Render();
            }
            OnPropertyChanged(nameof(Preview));
        }

        internal void ReduceGeometry()
        {
            // Returns when there is nothing to convert, either because Initialize used the entity
            // stream or the reduction has already run.
            if (_sourceStream == null)
                return;

            try
            {
                // Rewinds the temp input and truncates the entity data, so the converted output
                // replaces any earlier content instead of appending to it.
                _sourceStream.Position = 0;
                _entity.Data.SetLength(0);

                using var reader = GeoFormatManager.Current[_entity.Format].CreateReader(_sourceStream);
                using (var writer = GeoFormatManager.Current["rig://format/native_20"].CreateWriter(_entity.Data))
                {
                    ModelManager.Current.ConvertGeometry(reader, writer, null);
                }

                // The format is switched only after ConvertGeometry returns, so Tag now reads
                // Unknown.
                _entity.Format = "rig://format/native_20";
            }
            finally
            {
                // Runs on both success and failure; disposing the stream deletes the temp file, so
                // the reduction runs at most once.
                _sourceStream.Dispose();
                _sourceStream = null;
            }
        }

        public void Dispose()
        {
            if (_sourceStream != null)
            {
                _sourceStream.Dispose();
                _sourceStream = null;
            }

            // Releases the entity's data; disposing the temp stream first also deletes any
            // unreduced temp file.
            _entity.DisposeLargeObjects();

            GC.SuppressFinalize(this);
        }

        private bool CanExecuteExportStl()
        {
            return !IsBusy;
        }

        [RelayCommand(CanExecute = nameof(CanExecuteExportStl))]
        private async Task ExportStl()
        {
            // The suggested name pads the number to three digits, e.g. client Id C12 and Number 7
            // give C12_Measurement_007.stl.
            var filePath = _interactivityService.SafeSaveFileDialog(
                $"{_contextManager.Client.Id}_Measurement_{Number:D3}.stl",
                _settingsManager.GetFolderEnsureLocation(AppFolder.ExportTemp),
                new[] { GeoFormatManager.Current["rig://format/stl"].FileFilter });
            if (string.IsNullOrEmpty(filePath))
                return;

            // Reloads the record and its data from the data service so the export uses the stored
            // geometry; without data the export ends silently.
            Load();
            if (!_entity.HasData)
            {
                return;
            }

            // The waiting cursor is ended on both the success path and the catch path.
            _interactivityService.SafeBeginWaitingCursor();

            try
            {
                // Import, positioning and mesh writing run on a thread-pool thread so the UI stays
                // responsive.
                await Task.Run(() =>
                {
                    using var model = new DigiModel();
                    using var reader = GeoFormatManager.Current[_entity.Format].CreateReader(_entity.Data);
                    model.ImportDigiData(reader);
                    model.AutoPosition();

                    using var stream = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                    using var writer = GeoFormatManager.Current["rig://format/stl"].CreateWriter(stream);
                    model.ExportMesh(writer, MeshExportType.General);
                });

                _interactivityService.SafeShowPopup(Messages.ID_S_EXPORT);
                _interactivityService.SafeEndWaitingCursor();
            }
            catch (Exception ex)
            {
                _interactivityService.SafeEndWaitingCursor();
                _interactivityService.SafeShowMessage(Messages.ID_E_EXPORT, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand, ex);
            }
        }

        partial void OnIsBusyChanged(bool value)
        {
            // IsBusy may change on any thread, so CanExecuteChanged is posted to the captured
            // context, typically the UI thread.
            _syncContext.Post(_ => ExportStlCommand.NotifyCanExecuteChanged(), null);
        }
    }
}
