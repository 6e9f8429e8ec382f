///////////////////////////////////////////////////////////////////////////////
#region Using Directives
using System.Collections.Generic;
using System.Windows.Input;

using Prism.Commands;

using Renletec.Common.Params;
using Renletec.Common.Prism;
using Renletec.Common.Prism.Interactivity;
using Renletec.Common.Prism.Services;
using Renletec.Common.Utility;
using Renletec.Infrastructure.Extensions;
#endregion

///////////////////////////////////////////////////////////////////////////////

#region Class FolderSettingsViewModel
namespace Renletec.Infrastructure.Interactivity.ViewModels
{
  /// <summary>
  /// Base for folder settings pages: holds one FolderValue per registered AppFolder, edited through
  /// browse and restore commands that take the folder as parameter and copied from and to the
  /// settings manager by Load and Save, with per-folder dirty flags deciding what Save writes.
  /// </summary>
  public abstract class FolderSettingsViewModel: SettingsViewModel
  {
    #region Construction
    protected FolderSettingsViewModel(ISettingsManager manager, IInteractivityService interactivityService)
      : base(manager, interactivityService)
    {
      // The commands take a nullable AppFolder; the can-execute checks reject null and
      // unregistered keys before the execute handlers read folderType.Value and index the
      // dictionary.
      m_cmdBrowse = new DelegateCommand<AppFolder?>(OnBrowseExecute, OnBrowseCanExecute);
      m_cmdRestore = new DelegateCommand<AppFolder?>(OnRestoreExecute, OnRestoreCanExecute);
    }//ctor
    #endregion


    #region Interface FolderSettingsViewModel
    #region Properties
    public ICommand BrowseCommand { get { return m_cmdBrowse; } }
    public ICommand RestoreDefaultCommand { get { return m_cmdRestore; } }
    public IDictionary<AppFolder, FolderValue> Folders { get { return m_folders; } }
    #endregion
    #endregion

    #region Overrides of SettingsViewModel
    public override void Load(ISettingsManager manager)
    {
      // Assigning Value goes through FolderValue's setter, which marks the entry and the manager
      // dirty, so the entry's flag is reset right after.
      foreach (var kvp in m_folders)
      {
        kvp.Value.Value = manager.GetFolder(kvp.Key);
        kvp.Value.IsDirty = false;
      }//foreach
    }//Load()

    /// <summary>
    /// Writes only entries changed since the last Load or Save and clears their flags; the result
    /// is false in every case.
    /// </summary>
    public override bool Save(ISettingsManager manager)
    {
      foreach (var kvp in m_folders)
      {
        if (kvp.Value.IsDirty)
        {
          manager.SetFolder(kvp.Value.Value, kvp.Key);
          kvp.Value.IsDirty = false;
        }//if
      }//foreach
      return false;
    }//Save()
    #endregion


    #region Implementation

    #region Event Handling
    private bool OnBrowseCanExecute(AppFolder? folderType)
    {
      return this.IsFolderRegistered(folderType);
    }//OnBrowseCanExecute()

    private void OnBrowseExecute(AppFolder? folderType)
    {
      // The dialog starts at the folder's current value; a null or empty result means it was
      // cancelled and the value is kept.
      var dir = InteractivityService.SafeBrowseFolderDialog(m_folders[folderType.Value].Value, true, null, GetBrowserDescription(folderType.Value));
      if (string.IsNullOrEmpty(dir))
        return;

      m_folders[folderType.Value].Value = dir;
    }//OnBrowseExecute()

    private bool OnRestoreCanExecute(AppFolder? folderType)
    {
      return this.IsFolderRegistered(folderType);
    }//OnRestoreCanExecute()

    private void OnRestoreExecute(AppFolder? folderType)
    {
      // Setting the default through Value marks the entry dirty, so the next Save writes it.
      m_folders[folderType.Value].Value = folderType.Value.ToDefaultFolder();
    }//OnRestoreExecute()
    #endregion


    #region Overridables
    protected virtual string GetBrowserDescription(AppFolder folderType)
    { return null; }
    #endregion

    #region Worker Routines
    /// <summary>
    /// True as soon as any folder is dirty; with no folders registered it is false.
    /// </summary>
    protected bool IsDirty()
    {
      foreach (var kvp in m_folders)
        if (kvp.Value.IsDirty)
          return true;
      return false;
    }//IsDirty()

    protected bool IsFolderRegistered(AppFolder? folderType)
    {
      return folderType.HasValue && m_folders.ContainsKey(folderType.Value);
    }//IsFolderRegistered()
    #endregion

    #region Data members
    #region FolderValue
    /// <summary>
    /// String setting value that flags itself, and the owning page's settings manager, dirty on
    /// every assignment through Value, even when the new string equals the old one.
    /// </summary>
    public class FolderValue : ObservableTypedValue<string>
    {
      #region Construction
      public FolderValue(SettingsViewModel parent) { m_parent = parent; IsDirty = false; }
      public FolderValue(string value, SettingsViewModel parent) : base(value)
      {
        m_parent = parent; IsDirty = false;
      }
      #endregion

      #region Interface FolderValue
      #region Properties
      public bool IsDirty { get; set; }
      #endregion
      #endregion

      #region Overrides of TypedValue<string>
      public override string Value
      {
        get { return base.Value; }
        set
        {
          base.Value = value;
          // The manager is notified only when the parent has one; the entry's own flag is set
          // regardless.
          if (m_parent.SettingsManager != null)
            m_parent.SettingsManager.SetDirty();
          IsDirty = true;
        }//set
      }//Value
      #endregion

      #region Implementation
      private SettingsViewModel m_parent;
      #endregion
    }//class FolderValue
    #endregion

    private readonly DelegateCommand<AppFolder?> m_cmdBrowse;
    private readonly DelegateCommand<AppFolder?> m_cmdRestore;
    /// <summary>
    /// Starts empty; only folders added to it pass the command checks, and Load and Save touch only
    /// those.
    /// </summary>
    private readonly Dictionary<AppFolder, FolderValue> m_folders = new Dictionary<AppFolder, FolderValue>();
    #endregion
    #endregion
  }//class FolderSettingsViewModel
}//namespace Renletec.Infrastructure.Interactivity.ViewModels
#endregion

///////////////////////////////////////////////////////////////////////////////
