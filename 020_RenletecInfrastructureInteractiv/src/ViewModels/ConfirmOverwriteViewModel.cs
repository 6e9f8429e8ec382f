///////////////////////////////////////////////////////////////////////////////

#region Using Directives
using System;
using System.Windows.Input;

using Prism.Commands;

using Renletec.Common.Prism.Interactivity;
#endregion

///////////////////////////////////////////////////////////////////////////////

#region Class ConfirmOverwriteViewModel
namespace Renletec.Infrastructure.Interactivity.ViewModels
{
  /// <summary>
  /// Prompt offering to overwrite, reload or cancel when the entity was modified elsewhere; the
  /// chosen code comes back as the int returned by the dialog request, as in
  /// EntityEditorViewModel.RaiseConfirmOverwrite.
  /// </summary>
  public class ConfirmOverwriteViewModel: DialogViewModel
  {
    /// <summary>
    /// Result codes specific to this dialog; cancelling returns the shared
    /// Resources.DialogResult.Cancel instead, so callers compare against both sets.
    /// </summary>
    public static class DialogResult
    {
      public const int Overwrite = 100;
      public const int Reload = 101;
    }//class DialogResult


    #region Construction
    public ConfirmOverwriteViewModel(string modificationOrigin, DateTime modificationStamp)
    {
      m_cmdOverwrite = new DelegateCommand(OnOverwriteExecute);
      m_cmdReload = new DelegateCommand(OnReloadExecute);
      m_cmdCancel = new DelegateCommand(OnCancelExecute);

      // The origin and stamp are the first and second format arguments of the resource message;
      // the text is fixed here, since Message has no public setter.
      Message = string.Format(Resources.Messages.ID_MSG_OVERWRITE, modificationOrigin, modificationStamp);
      // Reload is offered by default and callers may clear EnableReload after construction; in
      // this class the flag is only stored, and the reload command has no can-execute predicate.
      EnableReload = true;
    }
    #endregion


    #region Interface ConfirmOverwriteViewModel
    #region Properties
    public string Message { get; private set; }
    public bool EnableReload { get; set; }
    public ICommand OverwriteCommand { get { return m_cmdOverwrite; } }
    public ICommand ReloadCommand { get { return m_cmdReload; } }
    public ICommand CancelCommand { get { return m_cmdCancel; } }
    #endregion
    #endregion

    #region Implementation

    #region Event Handling
    private void OnOverwriteExecute() { EndDialog(DialogResult.Overwrite); }
    private void OnReloadExecute() { EndDialog(DialogResult.Reload); }
    private void OnCancelExecute() { EndDialog((int)Resources.DialogResult.Cancel); }
    #endregion

    #region Data members
    private readonly DelegateCommand m_cmdOverwrite;
    private readonly DelegateCommand m_cmdReload;
    private readonly DelegateCommand m_cmdCancel;
    #endregion
    #endregion
  }//class ConfirmOverwriteViewModel
}//namespace Renletec.Infrastructure.Interactivity.ViewModels
#endregion

///////////////////////////////////////////////////////////////////////////////
