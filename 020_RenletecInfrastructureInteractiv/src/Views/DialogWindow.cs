/*
 * Hosts Prism dialogs in a styled window and adds an Escape key binding that cancels the dialog.
 */
using Renletec.Common.Prism.Interactivity;
using Renletec.Style.Controls;
using Prism.Commands;
using Prism.Services.Dialogs;
using System.Windows;
using System.Windows.Input;
using DialogResult = Prism.Services.Dialogs.DialogResult;

namespace Renletec.Infrastructure.Interactivity.Views
{
  internal partial class DialogWindow : BackgroundContentWindow, IDialogWindow
  {
    public const string kWindowName = "RENLETECDialog";

    public DialogWindow()
    {
      InitializeComponent();
      this.InputBindings.Add(new KeyBinding(new DelegateCommand(this.OnCloseExecute), new KeyGesture(Key.Escape)));
    }

    public IDialogResult Result
    {
      get;
      set;
    }

    /// <summary>
    /// Escape closes with a Cancel result whose parameters carry dialog result 0. The result is
    /// assigned before Close so that it is already in place when the window closes.
    /// </summary>
    private void OnCloseExecute()
    {
      var dialogResult = new DialogResult(ButtonResult.Cancel);
      dialogResult.Parameters.SetDialogResult(0);
      Result = dialogResult;
      Close();
    }
  }
}
