/*
 * Starts the installer UI inside the WiX bootstrapper engine and reports the result back to it.
 * OnCreate runs first and stores the command line, the BA data file and its parsed XML manifest,
 * which Run and the lookup helpers read later. Run checks for a running instance, then checks the
 * startup conditions. If these pass, it builds the root view model and either a derived window or
 * a hidden placeholder window. It then pumps the WPF dispatcher until that window closes. Every
 * path through Run ends in Engine.Quit with Status, which the condition checks or derived code may
 * set.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Linq;
using WixToolset.BootstrapperApplicationApi;

using Renletec.BA.Common.Interactivity;
using Renletec.BA.Common.Resources;
using Renletec.BA.Common.ViewModels;
using Renletec.Common.Utility;

namespace Renletec.BA.Common
{
  public abstract class BAApplication : BootstrapperApplication
  {
    /// <summary>
    /// Captured on the thread that calls Run; it is the UI thread whose loop Run pumps until the
    /// window closes.
    /// </summary>
    public Dispatcher Dispatcher { get; private set; }

    public IEngine Engine
    {
      get { return (engine); }
    }

    public IBootstrapperCommand Command { get; private set; }

    public Window Window { get; private set; }

    public int Status { get; set; }

    public string BundleName
    {
      get { return (Engine.GetVariableString("WixBundleName")); }
    }

    /// <summary>
    /// The engine returns the version as a string, so it is parsed here; a value that does not
    /// parse throws FormatException.
    /// </summary>
    public Version BundleVersion
    {
      get { return (Version.Parse(Engine.GetVariableVersion("WixBundleVersion"))); }
    }

    public string InstallerCaption { get; private set; }

    public string InformationalVersion { get; private set; }

    public string BalFolder
    {
      get { return (m_baData.BADataFile.DirectoryName); }
    }

    public IBundleInfo Bundle
    {
      get { return (m_baData.Bundle); }
    }

    protected abstract bool EvaluateProductStartupConditions();

    protected override void Run()
    {
      // Installing a dispatcher-based synchronization context makes awaited continuations on this
      // thread resume on the UI dispatcher.
      Engine.Log(LogLevel.Verbose, "Running FIFBA.");

      Dispatcher = Dispatcher.CurrentDispatcher;
      SynchronizationContext.SetSynchronizationContext(
          new DispatcherSynchronizationContext(Dispatcher));

      using (var instance = new SingleGlobalInstance(1000, false, GetSingleInstanceID()))
      {
        // A second instance exits quietly only when it was launched with no relation;
        // related-bundle launches continue even if another instance holds the global lock.
        if (!instance.IsSingleInstance && RelationType.None == Command.Relation)
        {
          Engine.Log(LogLevel.Verbose, "FIFBA: Another instance is running.");
        }
        else
        {
          if (EvaluateBundleStartupConditions())
          {
            string specialBuild = Engine.GetVariableString("SpecialBuild");
            if (!string.IsNullOrEmpty(specialBuild))
              InformationalVersion = string.Format("{0} {1}", BundleVersion.ToString(2), specialBuild.Trim());
            else
              InformationalVersion = BundleVersion.ToString(2);

            InstallerCaption = string.Format("{0} Setup", BundleName);

            // The view model is refreshed before any window exists, so the first window binding
            // sees detected state.
            RootViewModel viewModel = CreateRootViewModel();
            viewModel.Refresh();

            // Passive and Full display modes get the derived class's window; every other mode gets
            // an invisible zero-size window that still owns the message loop.
            if (Display.Passive == Command.Display || Display.Full == Command.Display)
            {
              Engine.Log(LogLevel.Verbose, "FIFBA: Creating a custom UI.");

              Window = CreateMainWindow(viewModel);
              Window.Loaded += (s, e) => 
              { 
                Engine.CloseSplashScreen();
              };
            }
            else
            {
              Engine.Log(LogLevel.Verbose, "FIFBA: Creating built-in embedded UI.");

              Window = new Window();
              Window.ShowInTaskbar = false;
              Window.Visibility = Visibility.Hidden;
              Window.Title = string.Format("{0} Embedded Setup", BundleName);
              Window.Width = 0;
              Window.Height = 0;
            }

            // Closing the window, whichever kind it is, is the only shown way to stop
            // Dispatcher.Run and reach Engine.Quit.
            Window.Closed += (s, e) => 
            { 
              Dispatcher.InvokeShutdown();
            };

            Window.Show();

            // Blocks here, processing UI and engine callbacks, until InvokeShutdown runs.
            Dispatcher.Run();
          }
        }
      }

      Engine.Quit(Status);
    }

    protected override void OnCreate(CreateEventArgs args)
    {
      Command = args.Command;

      // These must be loaded before base.OnCreate and Run, because the condition checks and
      // package lookups read m_xmlManifest and m_baData without loading them.
      m_baData = new BootstrapperApplicationData();
      m_xmlManifest = XElement.Load(m_baData.BADataFile.FullName);

      base.OnCreate(args);
    }

    /// <summary>
    /// Checks run in a fixed order and stop at the first failure: pending reboot, then each
    /// WixBalCondition element in manifest order, then the derived product checks. Each failure
    /// shows a message and sets a nonzero Status.
    /// </summary>
    private bool EvaluateBundleStartupConditions()
    {
      try 
      {
        if (SafeNativeMethods.IsRebootRequired())
        {
          // A pending reboot is treated as a failed bundle condition.
          Status = 1633;
          MessageBox.Show(Messages.ID_E_REBOOT_REQUIRED,
              BundleName, MessageBoxButton.OK, MessageBoxImage.Hand);
          return (false);
        }

        // Evaluate additional conditions

        foreach (var elem in m_xmlManifest.Elements().Where(e => 
            string.Equals(e.Name.LocalName, "WixBalCondition", StringComparison.OrdinalIgnoreCase)))
        {
          // The Message attribute of the first condition that evaluates false is shown as is.
          var condition = (string)elem.Attribute("Condition");
          if (!Engine.EvaluateCondition(condition))
          {
            var message = (string)elem.Attribute("Message");
            Status = 1633;
            MessageBox.Show(message, 
                BundleName, MessageBoxButton.OK, MessageBoxImage.Hand);
            return (false);
          }
        }

        return (EvaluateProductStartupConditions());
      }
      catch (Exception)
      {
        MessageBox.Show("The configuration data for this product is corrupt.",
            BundleName, MessageBoxButton.OK, MessageBoxImage.Hand);
        Status = 1610;
      }

      return (false);
    }

    public string GetPackageDisplayName(string burnPackageId)
    {
      IPackageInfo package;
      if (m_baData != null && m_baData.Bundle.Packages.TryGetValue(burnPackageId, out package))
      {
        if (string.IsNullOrEmpty(package.DisplayName))
        {
          if (PackageType.UpdateBundle == package.Type || PackageType.UpgradeBundle == package.Type)
            return (string.Format("{0}: v{1}", BundleName, package.Version));
          
          return (burnPackageId);
        }
        
        return (package.DisplayName);
      }

      return (burnPackageId);
    }

    /// <summary>
    /// Uses the first payload entry whose Package attribute matches the id, ignoring case. Returns
    /// null when none matches or the entry has no Name; otherwise the name is joined to the folder
    /// the bundle was originally run from.
    /// </summary>
    public string GetPackagePath(string burnPackageId)
    {
      XElement elem = m_xmlManifest.Elements()
        .FirstOrDefault(e => 
        {
          return (e.Name.LocalName == "WixPayloadProperties"
          && string.Equals((string)e.Attribute("Package"), burnPackageId, StringComparison.OrdinalIgnoreCase));
        });
      if (null == elem)
        return (null);

      var file = (string)elem.Attribute("Name");
      if (string.IsNullOrEmpty(file))
        return (null);

      return (Path.Combine(Engine.GetVariableString("WixBundleOriginalSourceFolder"), file));
    }

    public bool HasPayload(string payloadName)
    {
      if (null == m_baData || string.IsNullOrEmpty(payloadName))
        return (false);
      
      // This is a case-insensitive suffix match on the payload Name, so "setup.msi" also matches
      // "x86\Setup.msi".
      bool result = m_xmlManifest.Elements()
        .Any(e =>
        {
          return (e.Name.LocalName == "WixPayloadProperties" &&
                ((string)e.Attribute("Name")).EndsWith(payloadName, StringComparison.OrdinalIgnoreCase));
        });

      return (result);
    }

    /// <summary>
    /// The target is opened through the shell, so a URL or a file path opens in its associated
    /// program. The wait cursor is cleared in finally even when Start throws.
    /// </summary>
    public void LaunchUrl(string uri)
    {
      this.BeginWaitingCursor();
      try 
      {
        using (var process = new Process())
        {
          process.StartInfo.FileName = uri;
          process.StartInfo.UseShellExecute = true;
          process.StartInfo.Verb = "open";
          process.Start();
        }
      }
      finally
      {
        this.EndWaitingCursor();
      }
    }

    protected abstract RootViewModel CreateRootViewModel();
    
    protected abstract Window CreateMainWindow(RootViewModel viewModel);

    protected abstract string GetSingleInstanceID();

    private BootstrapperApplicationData m_baData;

    private XElement m_xmlManifest;
  }
}
