/*
 * Adds no behavior of its own to SimpleStateViewModel; it only passes the root model to the base
 * constructor.
 */
using WixToolset.BootstrapperApplicationApi;

using Renletec.BA.Common.Resources;
using Renletec.Common.Utility;

namespace Renletec.BA.Common.ViewModels
{
  public class DowngradeViewModel : SimpleStateViewModel
  {
    public DowngradeViewModel(RootViewModel root)
      : base(root)
    {
    }
  }
}
