///////////////////////////////////////////////////////////////////////////////

#region Using Directives
using System.Windows.Input;

using Prism.Commands;

using Renletec.Common.Prism.Interactivity;
#endregion

///////////////////////////////////////////////////////////////////////////////

#region Class ConfirmNavigationViewModel
namespace Renletec.Infrastructure.Interactivity.ViewModels
{
  /// <summary>
  /// Three-way prompt shown before leaving a modified entity: each command closes the dialog with a
  /// code from Resources.DialogResult, and EntityEditorViewModel.CommitChangesImpl maps Cancel to
  /// staying, Save to saving and any other code to discarding.
  /// </summary>
  public class ConfirmNavigationViewModel: DialogViewModel
  {
    #region Construction
    /// <summary>
    /// The commands are built once with no can-execute predicate, so all three stay enabled for the
    /// life of the dialog.
    /// </summary>
    public ConfirmNavigationViewModel()
    {
      m_cmdSave = new DelegateCommand(OnSaveExecute);
      m_cmdContinue = new DelegateCommand(OnContinueExecute);
      m_cmdCancel = new DelegateCommand(OnCancelExecute);
    }
    #endregion


    #region Interface ConfirmNavigationViewModel
    #region Properties
    public ICommand SaveCommand { get { return m_cmdSave; } }
    public ICommand ContinueCommand { get { return m_cmdContinue; } }
    public ICommand CancelCommand { get { return m_cmdCancel; } }
    #endregion
    #endregion

    #region Implementation

    #region Event Handling
    private void OnSaveExecute() { EndDialog((int)Resources.DialogResult.Save); }
    /// <summary>
    /// Continuing means leaving without saving, hence the NoSave code.
    /// </summary>
    private void OnContinueExecute() { EndDialog((int)Resources.DialogResult.NoSave); }
    private void OnCancelExecute() { EndDialog((int)Resources.DialogResult.Cancel); }
    #endregion

    #region Data members
    private readonly DelegateCommand m_cmdSave;
    private readonly DelegateCommand m_cmdContinue;
    private readonly DelegateCommand m_cmdCancel;
    #endregion
    #endregion
  }//class ConfirmNavigationViewModel
}//namespace Renletec.Infrastructure.Interactivity.ViewModels
#endregion

///////////////////////////////////////////////////////////////////////////////
