using System.Windows;
using Renletec.BA.Common;
using Renletec.BA.Common.ViewModels;
using WixToolset.BootstrapperApplicationApi;

namespace Renletec.JalvaRa.View
{
    /// <summary>
    /// The installer's bootstrapper application: MainWindow on the product's root view model.
    /// </summary>
    public class JalvaRaApplication : BAApplication
    {
        public static void Main() => ManagedBootstrapperApplication.Run(new JalvaRaApplication());

        /// <summary>
        /// The product adds no conditions to the bundle's own and the pending-restart check.
        /// </summary>
        protected override bool EvaluateProductStartupConditions() => true;

        protected override RootViewModel CreateRootViewModel() => new JalvaRaViewModel(this);

        protected override Window CreateMainWindow(RootViewModel viewModel) => new MainWindow(viewModel);

        protected override string GetSingleInstanceID() => "decd6ebf-c4b6-413c-99b5-d88d789ae4b7";
    }
}
