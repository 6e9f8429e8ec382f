///////////////////////////////////////////////////////////////////////////////
#region Using Directives
using Renletec.Common.Prism.Services;
#endregion

///////////////////////////////////////////////////////////////////////////////

#region Class CommonSettings
namespace Renletec.Infrastructure.Interactivity
{
  /// <summary>
  /// User settings shared by the entity editors, read from the "Common" key of the user settings.
  /// </summary>
  public class CommonSettings
  {
    #region Properties
    /// <summary>
    /// Saves a dirty entity on navigation without asking; off unless the user settings say so.
    /// </summary>
    public bool AutoSaveEntity { get; private set; }
    #endregion

    #region Methods
    public void Load(ISettingsManager manager)
    {
      AutoSaveEntity = manager.UserSettings.Read(kKey, kAutoSaveEntityValue, false);
    }//Load()
    #endregion

    #region Data members
    private const string kKey = "Common";
    private const string kAutoSaveEntityValue = "AutoSaveEntity";
    #endregion
  }//class CommonSettings
}//namespace Renletec.Infrastructure.Interactivity
#endregion

///////////////////////////////////////////////////////////////////////////////
