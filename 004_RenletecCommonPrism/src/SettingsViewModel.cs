namespace Renletec.Common.Prism;

using System;
using System.ComponentModel;
using System.Linq.Expressions;
using global::Prism;
using Renletec.Common.Prism.Services;
using Renletec.Common.Utility;

/// <summary>
/// Class SettingsViewModel.
/// </summary>
public abstract class SettingsViewModel :
    ObservableObject,
    ISettingsProvider,
    IActiveAware
{
    private bool m_isActive;

    protected SettingsViewModel(ISettingsManager settingsManager, IInteractivityService interactivityService)
    {
        SettingsManager = settingsManager;
        InteractivityService = interactivityService;
    }

    /// <summary>
    /// Gets the settings manager.
    /// </summary>
    /// <value>The settings manager.</value>
    public ISettingsManager SettingsManager { get; private set; }

    /// <summary>
    /// Gets the interactivity service.
    /// </summary>
    /// <value>The interactivity service.</value>
    public IInteractivityService InteractivityService { get; private set; }

    public virtual bool IsActive
    {
        get => m_isActive;
        set
        {
            // Setting the same value again raises no notifications.
            if (m_isActive == value)
            {
                return;
            }

            m_isActive = value;
            // PropertyChanged fires before IsActiveChanged, so listeners to the event already see
            // the new value bound.
            NotifyPropertyChanged(kIsActiveArgs);
            IsActiveChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public event EventHandler? IsActiveChanged;

    /// <summary>
    /// Loads the specified manager.
    /// </summary>
    /// <param name="manager">The manager.</param>
    public abstract void Load(ISettingsManager manager);

    /// <summary>
    /// Saves the specified manager.
    /// </summary>
    /// <param name="manager">The manager.</param>
    /// <returns>Save successful or not.</returns>
    public abstract bool Save(ISettingsManager manager);

    /// <summary>
    /// Built once and shared by every instance, so no event args are allocated on each change.
    /// </summary>
    private static readonly PropertyChangedEventArgs kIsActiveArgs = PropertyExtensions.CreateEventArgs<SettingsViewModel>(m => m.IsActive);
}
