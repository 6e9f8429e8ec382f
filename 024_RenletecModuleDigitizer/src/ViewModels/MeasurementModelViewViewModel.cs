/*
 * Dialog view model that shows one measurement in a 3D view. Setting Measurement raises Title and
 * ExportStlCommand notifications and starts an unawaited LoadModel. LoadModel imports the geometry
 * into the shared DigiModel on the thread pool and, if SetView has attached a view, enables the
 * model render group and frames it from the top. SetView disables the Markups and Model render
 * groups and refreshes GoHome availability. Title combines the base title from the dialog
 * parameters with the measurement's number, tag and date.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Prism.Services.Dialogs;
using Rig.Interop;
using Rig.Interop.Wpf;
using Renletec.Common.Prism;
using Renletec.Common.Prism.Interactivity;
using Renletec.Module.Digitizer.Converters;
using Rig.Interop.Com;
using DialogResult = Prism.Services.Dialogs.DialogResult;

namespace Renletec.Module.Digitizer.ViewModels
{
    internal sealed partial class MeasurementModelViewViewModel : ObservableObject, IDialogAware, IDisposable
    {
        private readonly DigiModel _model = new DigiModel();
        private readonly IValueConverter _tagToString = new SourceTagToStringConverter();
        private readonly IValueConverter _dateToString = new MeasurementDateToStringConverter();

        private D3DView _view;
        private string _title = "3D View";

        [ObservableProperty]
        private bool _isBusy;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(Title))]
        [NotifyPropertyChangedFor(nameof(ExportStlCommand))]
        private MeasurementItemViewModel _measurement;

        public DigiModel Model => _model;

        /// <summary>
        /// Forwards the item's own command, so export availability follows that item's IsBusy.
        /// </summary>
        public ICommand ExportStlCommand => Measurement?.ExportStlCommand;

        public void SetView(D3DView view)
        {
            _view = view;
            // Disables the render groups passed as Markups and Model until a load enables the
            // model again.
            _view?.EnableRenderGroup(RenderGroup.Markups, RenderGroup.Model, enable: false);
            _view?.Update();

            // GoHome depends on a view being attached, so its CanExecute is re-queried.
            GoHomeCommand.NotifyCanExecuteChanged();
        }

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            // The base title comes from the dialog parameters; Title is not a generated property,
            // so its change is raised here.
            _title = parameters.GetTitle();
            OnPropertyChanged(nameof(Title));
        }

        /// <summary>
        /// Without a measurement only the base title appears; with an Unknown tag the tag text is
        /// omitted, e.g. "3D View - #3 | &lt;date&gt;".
        /// </summary>
        public string Title => _measurement == null
            ? _title
            : _measurement.Tag == SourceTag.Unknown
                ? $"{_title} - #{Measurement.Number} | {_dateToString.Convert(_measurement.CreationDate, typeof(string), null, null)}"
                : $"{_title} - #{Measurement.Number} {_tagToString.Convert(_measurement.Tag, typeof(string), null, null)} | {_dateToString.Convert(_measurement.CreationDate, typeof(string), null, null)}";

        partial void OnMeasurementChanged(MeasurementItemViewModel value)
        {
            // Fire-and-forget call; LoadModel catches its own exceptions, and a null value fails
            // inside the task and ends in the reset path.
            _ = LoadModel(value);
        }

        public event Action<IDialogResult> RequestClose;

        public void Dispose()
        {
            _model.Dispose();
        }

        private void EndDialog()
        {
            var result = new DialogResult(ButtonResult.OK);
            // Closes the dialog with OK and a dialog result of 1.
            result.Parameters.SetDialogResult(1);
            RequestClose?.Invoke(result);
        }

        private async Task LoadModel(MeasurementItemViewModel measurement)
        {
            IsBusy = true;
            try
            {

                await Task.Run(() =>
                {
                    using var reader = GeoFormatManager.Current[measurement.GeometryData.Format].CreateReader(measurement.GeometryData.Data);
                    _model.ImportDigiData(reader);
                    _model.AutoPosition();
                    // Hides the foot-position and markup overlays in the model properties.
                    _model.Properties.Value($"view/show_footpos", false);
                    _model.Properties.Value($"view/show_markup", false);
                });

                // Only an attached view is re-enabled, refreshed and framed from the top.
                if (_view != null)
                {
                    _view.EnableRenderGroup(RenderGroup.Model, RenderGroup.Model, enable: true);
                    _view.Update();
                    _view.SetViewDirection(ViewDirection.Top);
                    _view.ZoomToFit();
                }

                IsBusy = false;
            }
            catch (Exception)
            {
                // Any load failure resets the model and clears busy without reporting the error.
                _model.Reset();
                IsBusy = false;
            }
        }

        private bool CanExecuteViewCommand()
        {
            // View commands need an attached view.
            return _view != null;
        }

        [RelayCommand(CanExecute = nameof(CanExecuteViewCommand))]
        private void GoHome()
        {
            _view?.SetViewDirection(ViewDirection.Top);
        }
    }
}
