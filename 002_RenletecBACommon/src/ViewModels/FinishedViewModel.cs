using Renletec.Common.Utility;
using WixToolset.BootstrapperApplicationApi;

namespace Renletec.BA.Common.ViewModels
{
    /// <summary>
    /// Encapsulates the view model for the finish state.
    /// </summary>
    public class FinishedViewModel : StateViewModel
    {
        /// <summary>
        /// The event args are built once and reused, because each refresh raises them again.
        /// </summary>
        private static readonly System.ComponentModel.PropertyChangedEventArgs kRestartArgs = PropertyExtensions.CreateEventArgs<FinishedViewModel>(m => m.Restart);
        private static readonly System.ComponentModel.PropertyChangedEventArgs kMessageArgs = PropertyExtensions.CreateEventArgs<FinishedViewModel>(m => m.Message);

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the FinishedViewModel class.
        /// </summary>
        /// <param name="rootModel">The parent root view model.</param>
        public FinishedViewModel(RootViewModel rootModel) : base(rootModel)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the action chosen in the Install view.
        /// </summary>
        public LaunchAction PlannedAction { get; set; }

        /// <summary>
        /// Gets or sets whether the machine has been restarted or the user chose to restart the machine,
        /// </summary>
        public ApplyRestart Restart { get; set; }

        /// <summary>
        /// Gets the message to display to the user based on the plan and result of actions within the bootstrapper application.
        /// </summary>
        public string Message { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Refreshes UI passively during prolonged operations.
        /// </summary>
        /// <remarks>
        /// Override UIRefresh to update dynamic properties.
        /// </remarks>
        protected override void UIRefresh()
        {
            base.UIRefresh();

            // Repair, UpdateReplace and other actions match no case here, so Message keeps
            // whatever value it held before this refresh.
            switch (PlannedAction)
            {
                case LaunchAction.Install:
                    // Only None and RestartInitiated get their own text; every other ApplyRestart
                    // value falls to the default and is shown as a required restart.
                    switch (Restart)
                    {
                        case ApplyRestart.None:
                            Message = Resources.Messages.ID_MSG_INSTALL_FINISHED;
                            break;
                        case ApplyRestart.RestartInitiated:
                            Message = Resources.Messages.ID_MSG_INSTALL_RESTART_INITIATED;
                            break;
                        default:
                            Message = Resources.Messages.ID_MSG_INSTALL_RESTART_REQUIRED;
                            break;
                    }
                    break;
                case LaunchAction.Uninstall:
                    switch (Restart)
                    {
                        case ApplyRestart.None:
                            Message = Resources.Messages.ID_MSG_UNINSTALL_FINISHED;
                            break;
                        case ApplyRestart.RestartInitiated:
                            Message = Resources.Messages.ID_MSG_UNINSTALL_RESTART_INITIATED;
                            break;
                        default:
                            Message = Resources.Messages.ID_MSG_UNINSTALL_RESTART_REQUIRED;
                            break;
                    }
                    break;
                case LaunchAction.Modify:
                    switch (Restart)
                    {
                        case ApplyRestart.None:
                            Message = Resources.Messages.ID_MSG_MODIFY_FINISHED;
                            break;
                        case ApplyRestart.RestartInitiated:
                            Message = Resources.Messages.ID_MSG_MODIFY_RESTART_INITIATED;
                            break;
                        default:
                            Message = Resources.Messages.ID_MSG_MODIFY_RESTART_REQUIRED;
                            break;
                    }
                    break;
                // Layout only downloads the bundle, so its message does not depend on the Restart
                // value.
                case LaunchAction.Layout:
                    Message = Resources.Messages.ID_MSG_LAYOUT_FINISHED;
                    break;
            }

            // Restart and Message have plain setters that raise nothing, so these notifications
            // are the only way bindings see their new values.
            NotifyPropertyChanged(kRestartArgs);
            NotifyPropertyChanged(kMessageArgs);
        }

        #endregion

    }
}
