/*
 * On each refresh, rebuilds the error details text from Status. It also includes the executing
 * package's display name when one is recorded. Status must therefore be set before the refresh for
 * the text to include it.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using WixToolset.BootstrapperApplicationApi;

using Renletec.BA.Common.Resources;
using Renletec.Common.Utility;

namespace Renletec.BA.Common.ViewModels
{
  public class ErrorViewModel : SimpleStateViewModel
  {
    public ErrorViewModel(RootViewModel rootModel) 
      : base(rootModel)
    {
    }

    public int Status { get; set; }

    public string Details { get; private set; }

    protected override void UIRefresh()
    {
      base.UIRefresh();

      if (!string.IsNullOrEmpty(RootModel.CurrentExecutingPackage))
      {
        Details = string.Format(
          Messages.ID_E_PACKAGE_FAILED,
          Application.GetPackageDisplayName(RootModel.CurrentExecutingPackage),
          Status);
      }
      else 
      {
        Details = string.Format(
          Messages.ID_E_INSTALL_FAILED,
          Status);
      }

      NotifyPropertyChanged(kDetailsArgs);
    }

    /// <summary>
    /// One cached args instance is shared by all instances, so each refresh raises the Details
    /// change without allocating.
    /// </summary>
    static private readonly PropertyChangedEventArgs kDetailsArgs =
      PropertyExtensions.CreateEventArgs<ErrorViewModel>(m => m.Details);
  }
}
