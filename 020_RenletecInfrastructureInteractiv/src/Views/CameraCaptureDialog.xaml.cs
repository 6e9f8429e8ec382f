/*
 * Code-behind for a capture dialog whose first layout pass is measured at its minimum size.
 */
using System.Windows;
using System.Windows.Controls;

namespace Renletec.Infrastructure.Interactivity.Views
{
  public partial class CameraCaptureDialog : UserControl
  {
    public CameraCaptureDialog()
    {
      this.InitializeComponent();
    }

    bool initialMeasure = true;

    protected override Size MeasureOverride(Size constraint)
    {
      // Only the first measure uses MinWidth and MinHeight; later passes receive the real
      // constraint.
      if (this.initialMeasure)
      {
        constraint.Width = this.MinWidth;
        constraint.Height = this.MinHeight;

        this.initialMeasure = false;
      }

      return base.MeasureOverride(constraint);
    }
  }
}
