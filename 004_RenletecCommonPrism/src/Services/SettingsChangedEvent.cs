using Prism.Events;

namespace Renletec.Common.Prism.Services;

/// <summary>
/// Event fired by the <see cref="ISettingsManager.Save"/> and by the <see cref="SettingsManager"/> on application startup
/// </summary>
public class SettingsChangedEvent : PubSubEvent<ISettingsManager>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="SettingsChangedEvent"/> class.
    /// </summary>
    public SettingsChangedEvent() { }
}
