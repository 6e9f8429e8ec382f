using System.ComponentModel;
using System.Windows;
using Renletec.Common.Prism.Interactivity;
using Renletec.Common.Prism.Services;
using Renletec.Infrastructure.Interactivity;
using Renletec.Infrastructure.Interactivity.ViewModels;
using Renletec.Infrastructure.Interactivity.Views;
using Renletec.Style.Controls;

namespace Renletec
{
    /// <summary>
    /// The main window. Closing it asks the modules whether the program may end (an unsaved edit
    /// can keep it open), then leaves the active zone, shuts the modules down and writes the
    /// settings files.
    /// </summary>
    public partial class Shell : ChromelessWindow
    {
        private readonly IApplicationService m_appService;
        private readonly ShellNavigation m_navigation;
        private readonly ISettingsManager m_settings;
        private readonly IInteractivityService m_interactivity;

        public Shell(IApplicationService appService, ShellNavigation navigation, ISettingsManager settings, IInteractivityService interactivity)
        {
            m_appService = appService;
            m_navigation = navigation;
            m_settings = settings;
            m_interactivity = interactivity;

            InitializeComponent();

            UXCustomization.SetPopupDataTemplate(this, (DataTemplate)FindResource("PopupTemplate"));
            about.Click += (s, e) => m_interactivity.ShowDialog(null, new AboutRenletecViewModel(m_appService), typeof(AboutDialog));
            Closing += OnClosing;
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (!m_appService.RequestShutdown())
            {
                e.Cancel = true;
                return;
            }

            m_navigation.ShutdownNavigation();
            m_appService.Shutdown();
            m_settings.Flush();
        }
    }
}
