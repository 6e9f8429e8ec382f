using System;
using System.Collections.Generic;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Renletec.Common.Prism.Modularity;
using Renletec.Common.Services;

namespace Renletec.Common.Prism.Services;

/// <summary>
/// Base class for a settings manager
/// </summary>
public abstract class SettingsManager : ISettingsManager
{
    /// <summary>
    /// Run through the application's startup composite command.
    /// </summary>
    private readonly DelegateCommand m_cmdAppStart;

    private bool m_isDirty;

    /// <summary>
    /// Initializes a new instance of the <see cref="SettingsManager"/> class.
    /// </summary>
    public SettingsManager(IApplicationService appService, IEventAggregator eventAggregator)
    {
        m_cmdAppStart = new DelegateCommand(OnAppStartExecuted);

        AppService = appService;
        EventAggregator = eventAggregator;

        // With no application service the three hives are null, and no startup hook or startup
        // event happens.
        if (AppService != null)
        {
            AppService.StartupCommand.RegisterCommand(m_cmdAppStart);
        }
    }

    /// <summary>
    /// Gets the application service responsible for managing settings
    /// </summary>
    protected IApplicationService AppService { get; private set; }

    /// <summary>
    /// Gets the events aggregator
    /// </summary>
    protected IEventAggregator EventAggregator { get; private set; }

    /// <summary>
    /// Gets the user settings
    /// </summary>
    public ISettingsHive UserSettings
    {
        get
        {
            if (AppService == null) return null;

            return AppService.UserSettings;
        }
    }

    /// <summary>
    /// Gets the admin settings
    /// </summary>
    public ISettingsHive AdminSettings
    {
        get
        {
            if (AppService == null) return null;

            return AppService.AdminSettings;
        }
    }

    /// <summary>
    /// Gets the install settings
    /// </summary>
    public ISettingsHive InstallSettings
    {
        get
        {
            if (AppService == null) return null;

            return AppService.InstallSettings;
        }
    }

    /// <summary>
    /// Gets whether or not our settings our dirty
    /// </summary>
    public bool IsDirty
    {
        get { return m_isDirty; }
    }

    /// <summary>
    /// Marks the settings as dirty
    /// </summary>
    public void SetDirty()
    {
        m_isDirty = true;
    }

    /// <summary>
    /// Loads the all of the settings
    /// </summary>
    public virtual void Load()
    {
        // A provider that throws is ignored, so the others still load and the dirty flag is still
        // cleared.
        foreach (var provider in ContainerLocator.Container.ResolveAllInstances<ISettingsProvider>())
        {
            try
            {
                provider.Load(this);
            }
            catch (Exception)
            {
            }
        }

        m_isDirty = false;

        OnLoaded();
    }

    /// <summary>
    /// Saves all of the settings
    /// </summary>
    public virtual bool Save()
    {
        bool restart = false;
        // Lazy so that IsValueCreated tells whether any provider failed, without an extra flag.
        var exceptions = new Lazy<List<Exception>>(() => { return new List<Exception>(); });

        foreach (var provider in ContainerLocator.Container.ResolveAllInstances<ISettingsProvider>())
        {
            try
            {
                // Any provider asking for a restart makes the whole save ask for one.
                restart |= provider.Save(this);
            }
            catch (Exception e)
            {
                exceptions.Value.Add(e);
            }
        }

        // Always flush our settings
        this.Flush();

        // Cleared even when a provider failed, before the aggregate is thrown.
        m_isDirty = false;

        // Were there any exceptions written?
        if (exceptions.IsValueCreated == true)
        {
            // When this throws, OnSaved and OnRestart are skipped and no change event is
            // published, although the other providers have saved and the hives are flushed.
            throw new AggregateException(exceptions.Value);
        }

        OnSaved();

        if (restart == true)
        {
            OnRestart();
        }

        return restart;
    }

    /// <summary>
    /// Sync all settings files to the disk
    /// </summary>
    public void Flush()
    {
        if (UserSettings != null) UserSettings.Flush();
        if (AdminSettings != null) AdminSettings.Flush();
        if (InstallSettings != null) InstallSettings.Flush();
    }

    /// <summary>
    /// Called after our settings have been saved 
    /// </summary>
    protected virtual void OnSaved()
    {
        EventAggregator?.GetEvent<SettingsChangedEvent>().Publish(this);
    }

    /// <summary>
    /// Called after our settings have been loaded
    /// </summary>
    protected virtual void OnLoaded()
    {

    }

    /// <summary>
    /// Called after our settings have been saved and restart was requested
    /// </summary>
    protected virtual void OnRestart()
    {

    }

    /// <summary>
    /// Called during application startup if this settings manager was created 
    /// </summary>
    protected virtual void OnAppStartup()
    {

    }

    private void OnAppStartExecuted()
    {
        OnAppStartup();

        // Lets listeners read the initial settings the same way they read a save.
        EventAggregator?.GetEvent<SettingsChangedEvent>().Publish(this);
    }
}
