///////////////////////////////////////////////////////////////////////////////
#region Using Directives
using System.ComponentModel;
using System.Windows.Input;

using Prism.Events;

using Renletec.Common.Prism.Interactivity;
using Renletec.Common.Prism.Services;
using Renletec.DAL;
using Renletec.DAL.Models;
#endregion

///////////////////////////////////////////////////////////////////////////////

#region Class EntityEditorViewModel
namespace Renletec.Infrastructure.Interactivity.ViewModels
{
  /// <summary>
  /// Base for entity editors that must resolve unsaved changes before navigation or application
  /// shutdown, either saving automatically or asking through ConfirmNavigationViewModel; subclasses
  /// supply the dirty check and the save and discard actions.
  /// </summary>
  public abstract class EntityEditorViewModel: ContextViewModel, IEntityEditor, IConfirmZoneNavigationRequest
  {
    #region Construction
    protected EntityEditorViewModel(ContextManager context, IEventAggregator eventAggregator,
        IInteractivityService interactivity, IApplicationService appService, ISettingsManager settingsManager):
      base(context, eventAggregator, interactivity)
    {
      AppService = appService;
      SettingsManager = settingsManager;

      // Hooks shutdown so unsaved changes can veto it; see OnAppShutdownRequest.
      if (AppService != null)
        AppService.ShutdownRequest += OnAppShutdownRequest;
    }//ctor
    #endregion


    #region Interface EntityEditorViewModel
    #region Properties
    public DialogRequest ConfirmNavigateRequest { get { return m_reqConfirmNavigate; } }
    public DialogRequest ConfirmOverwriteRequest { get { return m_reqConfirmOverwrite; } }

    public IApplicationService AppService { get; private set; }
    public ISettingsManager SettingsManager { get; private set; }

    public virtual ICommand OpenCommand { get { return null; } }
    public virtual ICommand NewCommand { get { return null; } }
    public virtual ICommand DeleteCommand { get { return null; } }
    public virtual ICommand CopyCommand { get { return null; } }
    #endregion

    #region Methods
    public virtual bool CommitChanges()
    {
      return CommitChangesImpl(false);
    }//CommitChanges()

    /// <summary>
    /// The target zone is not consulted; every navigation goes through the same commit path and
    /// returns its result.
    /// </summary>
    public virtual bool ConfirmNavigationRequest(string targetZoneID)
    {
      return CommitChanges();
    }//ConfirmNavigationRequest()
    #endregion

    protected abstract bool IsEntityDirty();

    protected virtual void OnAppShutdownRequest(object sender, CancelEventArgs e)
    {
      // A request already cancelled by another handler is left alone; otherwise it is cancelled
      // when saving fails or the user cancels the prompt.
      if (e.Cancel == false)
        e.Cancel = !CommitChangesImpl(true);
    }//OnAppShutdownRequest()

    protected abstract bool OnNavigateSave(bool isShutdown);
    protected abstract void OnNavigateDiscard(bool isShutdown);

    protected int RaiseConfirmOverwrite(ConfirmOverwriteViewModel model)
    { return m_reqConfirmOverwrite.ShowDialog(model); }
    #endregion


    #region Implementation
    /// <summary>
    /// Returns true when leaving may proceed: a clean entity returns true at once; outside shutdown
    /// with AutoSaveEntity set it saves without asking; otherwise it prompts, where Cancel returns
    /// false, Save returns the save result and any other code discards and returns true, so during
    /// shutdown the prompt appears even with auto-save on.
    /// </summary>
    private bool CommitChangesImpl(bool isShutdown)
    {
      if (IsEntityDirty() == false)
        return true;

      if (isShutdown == false && m_settings.AutoSaveEntity == true)
        return this.OnNavigateSave(isShutdown);

      var model = new ConfirmNavigationViewModel();
      var result = m_reqConfirmNavigate.ShowDialog(model);
      if (result == (int)Resources.DialogResult.Cancel)
        return false;

      if (result == (int)Resources.DialogResult.Save)
        return this.OnNavigateSave(isShutdown);

      this.OnNavigateDiscard(isShutdown);
      return true;
    }//CommitChangesImpl()

    private void OnSettingsChanged(ISettingsManager manager)
    {
      // Reloads the cached common settings, including AutoSaveEntity, from the manager.
      m_settings.Load(manager);
    }//OnSettingsChanged()


    #region Overrides of ContextViewModel
    protected override void SubscribeEvents()
    {
      base.SubscribeEvents();

      // Delivered on the UI thread, and the subscription keeps a strong reference to this view
      // model until UnubscribeEvents removes it.
      m_tokenSettings = EventAggregator.GetEvent<SettingsChangedEvent>().Subscribe(OnSettingsChanged, ThreadOption.UIThread, true);
    }//SubscribeEvents()
    protected override void UnubscribeEvents()
    {
      EventAggregator.GetEvent<SettingsChangedEvent>().Unsubscribe(m_tokenSettings);
      m_tokenSettings = null;

      base.UnubscribeEvents();
    }//UnsubscribeEvents()

    protected override void InitializeContext()
    {
      base.InitializeContext();

      // Loads the settings once at initialization so AutoSaveEntity is set before any change event
      // arrives.
      OnSettingsChanged(SettingsManager);
    }//InitializeContext()
    #endregion


    #region Data members
    private SubscriptionToken m_tokenSettings;
    private readonly DialogRequest m_reqConfirmNavigate = new DialogRequest();
    private readonly DialogRequest m_reqConfirmOverwrite = new DialogRequest();

    private readonly CommonSettings m_settings = InstanceOf<CommonSettings>.Create();
    #endregion
    #endregion

  }//class EnityEditorViewModel
}//namespace Renletec.Infrastructure.Interactivity.ViewModels
#endregion

///////////////////////////////////////////////////////////////////////////////
