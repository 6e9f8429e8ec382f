using Renletec.Common;
using Renletec.Common.Data;
using Renletec.Module.Digitizer.ViewModels;
using Prism.Regions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Renletec.Module.Digitizer.Views
{
    /// <summary>
    /// Interaction logic for MeasurementsView.xaml
    /// </summary>
    [ViewSortHint("00")]
	public partial class MeasurementsView : UserControl
	{
		public MeasurementsView()
        {
            InitializeComponent();
        }

        
        /// <summary>
        /// FindResource throws if this key cannot be found, and the cast throws if the resource is
        /// not a Color.
        /// </summary>
        private const string kColorBackgroundAppName = "Color_BackgroundApp";

        /// <summary>
        /// Keeps the view model's Dpi current when the screen scale changes after binding.
        /// </summary>
        protected override void OnDpiChanged(DpiScale oldDpi, DpiScale newDpi)
        {
            base.OnDpiChanged(oldDpi, newDpi);

            if (this.DataContext is MeasurementsViewModel model)
            {
                model.Dpi = newDpi;
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property != FrameworkElement.DataContextProperty) { return; }

            if (e.NewValue is MeasurementsViewModel model)
            {
                // Resolve the background color on the UI thread and store
                // it on the ViewModel. The ViewModel can then be built on any thread.
                model.PreviewBackgroundColor = (System.Windows.Media.Color)this.FindResource(kColorBackgroundAppName);

                // Seeds Dpi when the view model is bound, because OnDpiChanged fires only on later
                // scale changes.
                model.Dpi = VisualTreeHelper.GetDpi(this);
            }
        }
	}
}
