using Renletec.Common.Prism.Services;
using Renletec.Infrastructure.Extensions;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Renletec.Infrastructure.Interactivity
{
  #region Class-SidebarControl

  /// <summary>
  /// Represents the sidebar control that represents a specific region for a specific zone.
  /// </summary>
  [TemplatePart(Name = "PART_Layout", Type = typeof(Panel))]
  public class SidebarControl : System.Windows.Controls.Control, IZoneNavigationAware
  {
    #region Fields

    private string _mCurrentZone;
    /// <summary>
    /// Each entry holds a part name, a settings key and a default value, in that order.
    /// </summary>
    private readonly List<Tuple<string, string, object>> _mPersistentParts = new List<Tuple<string, string, object>>();
    #endregion

    #region Constructors and destructor

    /// <summary>
    /// Initializes a new instance of the <see cref="SidebarControl"/> class.
    /// </summary>
    /// <param name="applicationService">The application service.</param>
    /// <param name="folderName">Name of the folder.</param>
    protected SidebarControl(IApplicationService applicationService, string folderName)
    {
      this.ApplicationService = applicationService;
      this.FolderName         = folderName;

      // Runs in the base constructor, so the derived type's attributes are read before its own
      // constructor body runs.
      this.AddPersistentParts();
    }

    #endregion

    #region Protected properties

    /// <summary>
    /// Gets the application service.
    /// </summary>
    protected IApplicationService ApplicationService { get; private set; }

    /// <summary>
    /// Gets the name of the folder.
    /// </summary>
    protected string FolderName { get; private set; }

    #endregion

    #region IZoneNavigationAware Members

    /// <summary>
    /// Called when [navigated to zone].
    /// </summary>
    /// <param name="zoneId">The zone id.</param>
    public void OnNavigatedToZone(string zoneId)
    {
      // The zone is set before loading, because LoadState does nothing while the zone is empty.
      _mCurrentZone = zoneId;
      this.LoadState();
    }

    /// <summary>
    /// Called when [navigating from zone].
    /// </summary>
    /// <param name="zoneId">The zone id.</param>
    public void OnNavigatingFromZone(string zoneId)
    {
      // Saves under the zone still current, since it changes only on the next OnNavigatedToZone.
      this.SaveSate();
    }

    #endregion

    #region FrameworkElement members

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      // Loads again once the template exists, since a zone may be set before the parts can be
      // found.
      this.LoadState();
    }

    #endregion

    #region Protected methods
    /// <summary>
    /// Adds the part for persistence.
    /// </summary>
    /// <param name="partName">Name of the part.</param>
    /// <param name="keyName">Name of the key.</param>
    /// <param name="defaultValue">The default value.</param>
    protected void AddPersistentPart(string partName, string keyName, object defaultValue)
    {
      // Empty names are rejected here, so attribute entries without names fail at construction.
      if (string.IsNullOrEmpty(partName))
      {
        throw new ArgumentException("partName");
      }

      if (string.IsNullOrEmpty(keyName))
      {
        throw new ArgumentException("keyName");
      }

      _mPersistentParts.Add(new Tuple<string, string, object>(partName, keyName, defaultValue));
    }

    /// <summary>
    /// Gets the default value for the given expander.
    /// </summary>
    /// <param name="zone">The zone.</param>
    /// <param name="part">The part.</param>
    /// <returns></returns>
    protected virtual object GetDefaultValue(string zone, string part)
    {
      // Derived classes that use dynamic defaults must override this, or loading throws.
      throw new NotImplementedException("GetDefaultValue");
    }

    #endregion

    #region Implementation details
    private void LoadState()
    {
      // Skips loading when there is no zone, nothing to persist or no settings service.
      if (string.IsNullOrEmpty(_mCurrentZone) || _mPersistentParts.Count == 0 || this.ApplicationService == null)
      {
        return;
      }

      foreach ((var partName, var settingsKey, var defValueCustom) in _mPersistentParts)
      {
        // A default equal to the UseDynamic type marker is replaced by the value from
        // GetDefaultValue for this zone and part.
        var defValue = Equals(defValueCustom, typeof(PersistentPartAttribute.UseDynamic))
          ? this.GetDefaultValue(_mCurrentZone, partName)
          : defValueCustom;

        // Parts are looked up in the control template by name; parts not found are skipped.
        var obj = this.Template.FindName(partName, this);

        if (obj != null)
        {
          if (obj is Expander expander)
          {
            // Expander defaults must be bool and tab defaults int, or the cast throws.
            this.ApplicationService.UserSettings.Load(expander, SettingsConstants.GetZoneSettingsKey(_mCurrentZone, this.FolderName), settingsKey, (bool)defValue);
          }
          else if (obj is TabControl tabControl)
          {
            // Settings are keyed by both zone and folder, so each zone keeps its own layout.
            this.ApplicationService.UserSettings.Load(tabControl, SettingsConstants.GetZoneSettingsKey(_mCurrentZone, this.FolderName), settingsKey, (int)defValue);
          }
        }
      }
    }

    private void SaveSate()
    {
      if (string.IsNullOrEmpty(_mCurrentZone) || _mPersistentParts.Count == 0 || this.ApplicationService == null)
      {
        return;
      }

      foreach (var item in _mPersistentParts)
      {
        (string partName, string settingsKey, _) = item;

        // Only expanders and tab controls are persisted; other part types are ignored.
        var obj = this.Template.FindName(partName, this);

        if (obj != null)
        {
          if (obj is Expander expander)
          {
            this.ApplicationService.UserSettings.Save(expander, SettingsConstants.GetZoneSettingsKey(_mCurrentZone, this.FolderName), settingsKey);
          }
          else if (obj is TabControl tabControl)
          {
            this.ApplicationService.UserSettings.Save(tabControl, SettingsConstants.GetZoneSettingsKey(_mCurrentZone, this.FolderName), settingsKey);
          }
        }
      }
    }

    private void AddPersistentParts()
    {
      // Inherited attributes are included, so a base sidebar's persistent parts also apply to
      // subclasses.
      var attributes = this.GetType().GetCustomAttributes<PersistentPartAttribute>(inherit: true);
      foreach (var att in attributes)
      {
        this.AddPersistentPart(att.PartName, att.KeyName, att.DefaultValue);
      }
    }
    #endregion
  }

  #endregion
}
