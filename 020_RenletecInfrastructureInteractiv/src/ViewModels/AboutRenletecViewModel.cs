/*
 * Backs an about dialog: the constructor builds the OK command, fills the product version text and
 * a list of version entries, and leaves the license list empty. The version list starts with the
 * application's own name and version when an application service is given. It continues with the
 * entries of every registered version-info provider, in sort-hint order. OK ends the dialog with
 * the OK result code.
 */
using Renletec.Common.Prism.Interactivity;
using Renletec.Common.Prism.Modularity;
using Renletec.Common.Prism.Services;
using Renletec.Common.Services;
using Renletec.Common.Utility;
using Renletec.Infrastructure.Interactivity.Resources;
using Prism.Commands;
using Prism.Ioc;
using Prism.Regions;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Input;

namespace Renletec.Infrastructure.Interactivity.ViewModels
{
  public class AboutRenletecViewModel : DialogViewModel
  {
    public AboutRenletecViewModel(IApplicationService applicationService)
    {
      m_cmdOK = new DelegateCommand(this.OnOKExecute);
      CollectGeneralInfo(applicationService);
      CollectLicenseInfo();
     }

    public ICommand OKCommand
    {
      get
      {
        return m_cmdOK;
      }
    }

    public IEnumerable<VersionInformation> GeneralInfo
    {
      get
      {
        return m_generalInfo;
      }
    }

    public IEnumerable<VersionInformation> LicenseInfo
    {
      get
      {
        return m_licenseInfo;
      }
    }

    public string ProductVersion
    {
      get;
      private set;
    }

    private void OnOKExecute()
    {
      EndDialog((int)Resources.DialogResult.OK);
    }

    private void CollectGeneralInfo(IApplicationService applicationService)
    {
      const string kUnspecified = "Taltefen";
      if (null != applicationService)
      {
        var productVersion = new StringBuilder();
        productVersion.Append(applicationService.ProductVersion.ToString(2));   //example output ApplicationVersion: 21.1.105.4014 --> Output Information: 21.1
        if (!string.IsNullOrEmpty(applicationService.SpecialBuild))
        {
          productVersion.AppendString(applicationService.SpecialBuild);
        }
        // The special build, when present, is appended after the major.minor part, and the
        // combined text is placed into the format resource.
        ProductVersion = string.Format(Strings.ID_FMT_INFO_PRODUCTVERSION, productVersion);

        // The application's own entry carries the full version, not the shortened one, and comes
        // first in GeneralInfo.
        m_generalInfo.Add(new VersionInformation(applicationService.ProductName, applicationService.ProductVersion));
      }
      else
      {
        // Without an application service, ProductVersion gets a fixed fallback text and no
        // application entry is added, but providers are still collected below.
        ProductVersion = kUnspecified;
      }

      var providers = ContainerLocator.Current.ResolveAllInstances<IVersionInfoProvider>();
      if (providers.Any())
      {
        // Providers are ordered by their ViewSortHint text. Those without the attribute get an
        // empty hint and so come first, and OrderBy keeps the container's order among equal hints.
        foreach (var provider in providers.OrderBy(provider => GetSortHint(provider)))
        {
          m_generalInfo.AddRange(provider.VersionInfo);
        }
      }
    }

    private void CollectLicenseInfo()
    {
    }

    /// <summary>
    /// Reads the attribute from the object's runtime type, so the hint belongs to the provider
    /// class, not to the interface it is resolved as.
    /// </summary>
    private static string GetSortHint(object obj)
    {
      var attribute = obj.GetType().GetCustomAttribute<ViewSortHintAttribute>();
      if (null != attribute)
      {
        return attribute.Hint;
      }
      else
      {
        return string.Empty;
      }
    }

    #region DelegateCommands

    private readonly DelegateCommand m_cmdOK;

    #endregion DelegateCommands

    private readonly List<VersionInformation> m_generalInfo = new List<VersionInformation>();
    private readonly List<VersionInformation> m_licenseInfo = new List<VersionInformation>();
  }
}
