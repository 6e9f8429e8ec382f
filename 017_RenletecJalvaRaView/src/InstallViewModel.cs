using System.Linq;
using Renletec.BA.Common.ViewModels;
using WixToolset.BootstrapperApplicationApi;

namespace Renletec.JalvaRa.View
{
    /// <summary>
    /// The install page, and the modify page of an installed bundle: Next plans the selected
    /// components and applies the plan.
    /// </summary>
    public class InstallViewModel : ComponentSelectionViewModel
    {
        public InstallViewModel(RootViewModel rootModel) : base(rootModel, 0)
        {
        }

        protected override void OnNextExecute()
        {
            var action = RootModel.IsBundleInstalled ? LaunchAction.Modify : LaunchAction.Install;
            RootModel.PlanPackageInstallOrUpgrade(Components.SelectMany(c => c.PlanPackages(action)), action == LaunchAction.Install);
            RootModel.Apply();
        }
    }
}
