///////////////////////////////////////////////////////////////////////////////
#region Using Directives
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows.Input;

using Prism.Commands;

using Renletec.Common.Prism.Services;
using Renletec.Common.Utility;
using Renletec.Services;
#endregion

///////////////////////////////////////////////////////////////////////////////

#region Class HotkeyEditorViewModel
namespace Renletec.Infrastructure.Interactivity.ViewModels
{
  /// <summary>
  /// Edits keyboard shortcuts from the key binding service: Load builds a flat list of group
  /// headers each followed by its shortcuts, the selected shortcut's gesture can be assigned or
  /// cleared, and each edit writes straight into the shortcut view model and marks the settings
  /// manager dirty.
  /// </summary>
  public class HotkeyEditorViewModel: ObservableObject, ISettingsProvider
  {
    #region Construction
    public HotkeyEditorViewModel(IKeyBindingService keyService, ISettingsManager settingsManager)
    {
      m_keyService = keyService;
      m_settingsManager = settingsManager;
      m_cmdAssign = new DelegateCommand(OnAssignExecute, OnCanModifyShortcut);
      m_cmdDelete = new DelegateCommand(OnDeleteExecute, OnCanModifyShortcut);

      // The read-only wrapper exposes m_flattenedList, so replacing its contents in Load updates
      // the bound view.
      Shortcuts = new ReadOnlyObservableCollection<object>(m_flattenedList);
    }//ctor
    #endregion


    #region Interface HotkeyEditorViewModel
    #region Properties
    public ICollection Shortcuts { get; private set; }
    public Object CurrentShortcut
    {
      get { return m_currentShortcut; }
      // The list mixes group objects and shortcut view models; selecting a group leaves
      // m_currentShortcut null, which disables both commands.
      set
      { m_currentShortcut = value as ShortcutKeyBindingViewModel; ShortcutChanged(); }
    }//CurrentShortcut
    public KeyGesture CurrentGesture { get; set; }
    public ICommand AssignCommand { get { return m_cmdAssign; } }
    public ICommand DeleteCommand { get { return m_cmdDelete; } }
    #endregion
    #endregion

    #region Implementation

    #region Worker Routines
    private void ShortcutChanged()
    {
      // A shortcut whose value is not a KeyGesture also yields a null gesture.
      CurrentGesture = ((m_currentShortcut != null ? m_currentShortcut.Value : null) as KeyGesture);
      NotifyPropertyChanged("CurrentGesture");

      m_cmdAssign.RaiseCanExecuteChanged();
      m_cmdDelete.RaiseCanExecuteChanged();
    }//ShortcutChanged()

    private bool OnCanModifyShortcut()
    {
      return m_currentShortcut != null;
    }//OnCanModifyShortcut()

    private void OnDeleteExecute()
    {
      // Deleting stores the Key.None gesture rather than null and clears the displayed gesture.
      m_currentShortcut.Value = kEmptyGesture;
      CurrentGesture = null;

      NotifyPropertyChanged("CurrentGesture");

      if (m_settingsManager != null)
        m_settingsManager.SetDirty();
    }//OnDeleteExecute()

    private void OnAssignExecute()
    {
      // With no gesture entered, assigning also stores the Key.None gesture, acting like delete
      // except that CurrentGesture is left unchanged.
      m_currentShortcut.Value = CurrentGesture ?? kEmptyGesture;

      if (m_settingsManager != null)
        m_settingsManager.SetDirty();
    }//OnShortcutAssignExecute()
    #endregion

    #region Interface ISettingsProvider
    public void Load(ISettingsManager manager)
    {
      // The list is rebuilt on the context captured at construction, so Load may be called from
      // another thread; the manager argument is not used.
      m_syncCtx.Post(_ => {

        // Keeps non-empty groups ordered by DisplayName and emits each group followed by its
        // shortcuts, ordered by DisplayName and wrapped in ShortcutKeyBindingViewModel; groups B
        // with x and a, and A with y, give A, y, B, a, x.
        var query = from g in from g in m_keyService.Groups
                              where g.IsEmpty == false
                              orderby g.DisplayName
                              select g
                    from o in (new object[] { g })
                      .Concat(from s in g.Shortcuts
                              orderby s.DisplayName
                              select new ShortcutKeyBindingViewModel(s))
                    select o;

        m_flattenedList.Clear();
        m_flattenedList.AddRange(query);

      }, null);
    }//Load()

    public bool Save(ISettingsManager manager)
    {
      // Edits are applied to the shortcut view models directly, so nothing is written here and the
      // result is always false.
      return false;
    }//Save()
    #endregion

    #region Data members
    /// <summary>
    /// Shared marker for no shortcut, used by both assign and delete.
    /// </summary>
    private static readonly KeyGesture kEmptyGesture = new KeyGesture(Key.None);

    private readonly DelegateCommand m_cmdAssign;
    private readonly DelegateCommand m_cmdDelete;
    private readonly IKeyBindingService m_keyService;
    private readonly ISettingsManager m_settingsManager;

    private ShortcutKeyBindingViewModel m_currentShortcut;
    private readonly ObservableCollection<object> m_flattenedList = new ObservableCollection<object>();
    private readonly SynchronizationContext m_syncCtx = SynchronizationContext.Current;
    #endregion
    #endregion
  }//class HotkeyEditorViewModel
}//namespace Renletec.Infrastructure.Interactivity.ViewModels
#endregion

///////////////////////////////////////////////////////////////////////////////
