using System.Windows;
using System.Windows.Controls;
using Renletec.Module.Digitizer.ViewModels;

namespace Renletec.Module.Digitizer.Views
{
    /// <summary>
    /// The 3D view dialog of one measurement; hands its view to the view model, which loads the
    /// model into it and turns the camera.
    /// </summary>
    public partial class MeasurementModelView : UserControl
    {
        public MeasurementModelView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            (e.OldValue as MeasurementModelViewViewModel)?.SetView(null);
            (e.NewValue as MeasurementModelViewViewModel)?.SetView(modelPresenter);
        }
    }
}
