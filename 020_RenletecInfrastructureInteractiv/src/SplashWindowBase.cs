using System.Windows;

namespace Renletec.Infrastructure.Interactivity
{
  /// <summary>
  /// The manager writes progress and version text and the expiration flag through these members.
  /// </summary>
  public abstract class SplashWindowBase : Window
  {
    #region Properties

    /// <summary>
    /// Gets or sets the version text message
    /// </summary>
    public abstract string VersionText { get; set; }

    /// <summary>
    /// Gets or sets the progress text message
    /// </summary>
    public abstract string ProgressText { get; set; }

    /// <summary>
    /// Gets or sets a value determining whether the password expiration should be shown.
    /// </summary>
    public abstract bool ShowExpirationMessage { get; set; }

    #endregion
  }
}
