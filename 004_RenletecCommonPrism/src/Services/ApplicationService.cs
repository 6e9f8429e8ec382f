/*
 * Base application service that reads product name, version and build tag from the entry assembly
 * and builds the standard folder paths from them. It then creates the per-user and temp folders
 * and leaves settings loading to subclasses. Shutdown has two steps: RequestShutdown lets
 * ShutdownRequest subscribers veto, and Shutdown executes the handlers modules registered on
 * ShutdownCommand.
 */
namespace Renletec.Common.Prism.Services;

using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using global::Prism.Commands;
using Renletec.Common.Services;
using Renletec.Common.Utility;

/// <remarks>
/// Virtual commands are used instead of events in this service to guarantee the order of execution of actions.
/// </remarks>
public abstract class ApplicationService : IApplicationService
{
    /// <summary>
    /// CommonDataFolder is the product folder plus this name, so it sits beside the versioned
    /// AppDataFolder.
    /// </summary>
    private const string kCommonFolderName = "Common";

    /// <summary>
    /// Appended to the major version to name AppDataFolder: a product version of 3.2 gives a folder
    /// named 3.0.
    /// </summary>
    private const string kCommonFolderPostfix = "0";

    public event EventHandler<CancelEventArgs>? ShutdownRequest;

    protected ApplicationService()
    {
        StartupCommand = new();
        ShutdownCommand = new();
    }

    public string ProductName { get; private set; } = default!;

    public Version ProductVersion { get; private set; } = default!;

    public string? SpecialBuild { get; private set; }

    public string StartupFolder { get; private set; } = default!;

    public string AppDataFolder { get; protected set; } = default!;

    public string UserDataFolder { get; protected set; } = default!;

    public string CommonDataFolder { get; protected set; } = default!;

    public string CommonDocumentsFolder { get; protected set; } = default!;

    public string TempFolder { get; protected set; } = default!;

    public ISettingsHive UserSettings { get; protected set; } = default!;

    public ISettingsHive AdminSettings { get; protected set; } = default!;

    public ISettingsHive InstallSettings { get; protected set; } = default!;

    public abstract Guid ProductID { get; }

    public CompositeCommand StartupCommand { get; private set; }

    public CompositeCommand ShutdownCommand { get; private set; }

    public bool IsShuttingDown { get; protected set; }

    /// <summary>
    /// IsShuttingDown is set before subscribers run, so handlers see it as true. With no
    /// subscribers the request is granted at once.
    /// </summary>
    public virtual bool RequestShutdown()
    {
        IsShuttingDown = true;

        // The delegate is copied so an unsubscribe between the null check and the call cannot
        // leave a null invocation.
        var eh = ShutdownRequest;
        if (eh is null)
        {
            return true;
        }

        var args = new CancelEventArgs(false);
        eh(this, args);

        // All handlers share one args object, so the Cancel value left after the last handler
        // decides. A veto resets IsShuttingDown.
        if (args.Cancel)
        {
            IsShuttingDown = false;
        }

        return !args.Cancel;
    }

    /// <summary>
    /// ShutdownRequest is not consulted here, so any veto must already have been checked through
    /// RequestShutdown.
    /// </summary>
    public virtual void Shutdown()
    {
        IsShuttingDown = true;
        ShutdownCommand.Execute(null);
    }

    /// <summary>
    /// Throws if the folder does not exist. Only AppDataFolder and CommonDataFolder change, and
    /// CommonDataFolder moves inside the new folder. The user, documents and temp folders keep
    /// their computed paths.
    /// </summary>
    public void OverrideAppDataFolder(string folderPath)
    {
        if (!Directory.Exists(folderPath))
        {
            throw new DirectoryNotFoundException();
        }

        AppDataFolder = folderPath;
        CommonDataFolder = Path.Combine(folderPath, kCommonFolderName);
    }

    /// <summary>
    /// Order matters: InitializeDirectories uses the paths set by InitializeCommonProperties, and
    /// settings come last.
    /// </summary>
    public virtual void Initialiaze()
    {
        InitializeCommonProperties();
        InitializeDirectories();
        InitializeSettings();
    }

    /// <summary>
    /// Initializes common properties dependent on assembly properties.
    /// </summary>
    protected virtual void InitializeCommonProperties()
    {
        var assembly = Assembly.GetEntryAssembly()!;

        var productAttrib = assembly.GetCustomAttribute<AssemblyProductAttribute>()!;
        var versionAttrib = assembly.GetCustomAttribute<AssemblyFileVersionAttribute>();
        // SpecialBuild comes from an AssemblyMetadata entry whose key matches the property name,
        // ignoring case.
        var buildAttrib = assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
            .FirstOrDefault(a => string.Equals(nameof(SpecialBuild), a.Key, StringComparison.OrdinalIgnoreCase));

        ProductName = productAttrib.Product;
        // The file version is preferred. If it is missing or unparsable, ProductVersion is still
        // null here and falls back to the assembly version.
        if (versionAttrib is not null && Version.TryParse(versionAttrib.Version.ToString(), out var v))
        {
            ProductVersion = v;
        }

        if (ProductVersion is null)
        {
            ProductVersion = assembly.GetName().Version!;
        }

        if (buildAttrib is not null)
        {
            SpecialBuild = buildAttrib.Value!.Trim();
        }

        StartupFolder = Path.GetDirectoryName(assembly.Location)!;

        var commonFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        var personalFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        var commonDocsFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
        var tempFolder = Path.GetTempPath();
        var commonVersion = $"{ProductVersion.Major}.{kCommonFolderPostfix}";

        // AppDataFolder is tied to the major version, while CommonDataFolder, UserDataFolder,
        // CommonDocumentsFolder and TempFolder use the product name alone.
        AppDataFolder = commonFolder.Combine(ProductName, commonVersion);
        CommonDataFolder = commonFolder.Combine(ProductName, kCommonFolderName);
        UserDataFolder = personalFolder.Combine(ProductName);
        CommonDocumentsFolder = commonDocsFolder.Combine(ProductName);
        TempFolder = tempFolder.Combine(ProductName);

        IsShuttingDown = false;
    }

    /// <summary>
    /// Initializes the directories.
    /// </summary>
    protected virtual void InitializeDirectories()
    {
        // Only the user and temp folders are ensured here. The application-data and documents
        // folders are not created by this method.
        UserDataFolder.EnsureDirectory();
        TempFolder.EnsureDirectory();
    }

    /// <summary>
    /// Initializes the settings.
    /// </summary>
    protected abstract void InitializeSettings();
}
