namespace Renletec.Infrastructure.Interactivity.Views
{
  /// <summary>
  /// Dialog content of the message box; its view model comes with the dialog parameters.
  /// </summary>
  internal partial class MessageBoxView
  {
    public MessageBoxView()
    {
      InitializeComponent();
    }
  }
}
