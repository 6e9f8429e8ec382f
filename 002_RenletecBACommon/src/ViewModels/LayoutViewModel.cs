using Renletec.BA.Common.Interactivity;
using Renletec.Common.Utility;
using Prism.Commands;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Renletec.BA.Common.ViewModels
{
    /// <summary>
    /// Encapsulates the view model for the download state.
    /// </summary>
    public class LayoutViewModel : StateViewModel, System.ComponentModel.IDataErrorInfo
    {
        private static readonly PropertyChangedEventArgs kLayoutDirectoryArgs = PropertyExtensions.CreateEventArgs<LayoutViewModel>(m => m.LayoutDir);

        private readonly DelegateCommand m_cmdDownload;
        private readonly DelegateCommand m_cmdBrowse;
        private string m_layoutDir;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the LayoutViewModel class.
        /// </summary>
        /// <param name="rootModel">The parent root view model.</param>
        public LayoutViewModel(RootViewModel rootModel) : base(rootModel)
        {
            m_cmdBrowse = new DelegateCommand(OnBrowseExecute);
            m_cmdDownload = new DelegateCommand(OnDownloadExecute, OnDownloadCanExecute);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the feature working directory.
        /// </summary>
        public string LayoutDir
        {
            get
            {
                return m_layoutDir;
            }
            set
            {
                m_layoutDir = value;
                NotifyPropertyChanged(kLayoutDirectoryArgs);

                // Download is enabled only for a non-blank path, so every change to the folder has
                // to re-query CanExecute.
                RefreshCommands();
            }
        }

        /// <summary>
        /// Gets the command to browse for the feature working directory.
        /// </summary>
        public ICommand BrowseCommand
        {
            get { return m_cmdBrowse; }
        }

        /// <summary>
        /// Gets the command to download the bundle.
        /// </summary>
        public ICommand DownloadCommand
        {
            get { return m_cmdDownload; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Refreshes data passively during quick operations.
        /// </summary>
        /// <remarks>
        /// Override Refresh to default value for target feature folder.
        /// </remarks>
        public override void Refresh()
        {
            // The backing field is set directly, so this default does not schedule a command
            // refresh; base.Refresh is expected to lead to the refresh that does that.
            m_layoutDir = Environment.CurrentDirectory;

            base.Refresh();
        }

        /// <summary>
        /// Refreshes UI passively during prolonged operations.
        /// </summary>
        /// <remarks>
        /// Override UIRefresh to update dynamic properties.
        /// </remarks>
        protected override void UIRefresh()
        {
            base.UIRefresh();

            RefreshCommands();
        }

        /// <summary>
        /// Processes the command executed by the <see cref="BrowseCommand"/>.
        /// </summary>
        private void OnBrowseExecute()
        {
            string desiredPath = RootModel.BrowseFolder(LayoutDir, true, Resources.Strings.ID_TEXT_DOWNLOAD_DIR);

            // A null or empty result means the user cancelled the folder dialog, so the current
            // folder is kept.
            if (string.IsNullOrEmpty(desiredPath))
            {
                return;
            }

            LayoutDir = desiredPath;
        }

        /// <summary>
        /// Evaluates whether the <see cref="DownloadCommand"/> can be executed.
        /// </summary>
        /// <returns>
        /// True if the <see cref="DownloadCommand"/> can be executed, false otherwise.
        /// </returns>
        private bool OnDownloadCanExecute()
        {
            // Whitespace-only paths count as empty, which keeps this rule in step with the
            // validation message in the indexer.
            return !string.IsNullOrWhiteSpace(LayoutDir);
        }

        /// <summary>
        /// Processes the command executed by the <see cref="DownloadCommand"/>.
        /// </summary>
        private void OnDownloadExecute()
        {
            // The layout must be planned before Apply so that the engine downloads into the chosen
            // folder.
            RootModel.PlanLayoutAction(LayoutDir);
            RootModel.Apply();
        }

        #endregion

        #region IDataErrorInfo Members

        /// <summary>
        /// Gets an error message indicating what is wrong with this object.
        /// </summary>
        public string Error
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Gets the error message for the property with the given name.
        /// </summary>
        /// <param name="columnName">The name of the property whose error message to get.</param>
        /// <returns>The error message for the property. The default is an empty string ("").</returns>
        public string this[string columnName]
        {
            get
            {
                string result = string.Empty;

                // The property name is compared without case; any other name gets an empty string,
                // which means no error.
                if (columnName.Equals(kLayoutDirectoryArgs.PropertyName, StringComparison.OrdinalIgnoreCase))
                {
                    if (string.IsNullOrWhiteSpace(LayoutDir))
                    {
                        result = Resources.Strings.ID_TEXT_REQUIRED_FIELD;
                    }
                }

                return result;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Refetch commands so bindings will re-query canExecute.
        /// </summary>
        private void RefreshCommands()
        {
            // The CanExecute query is posted to the dispatcher because RefreshCommands can be
            // called from UIRefresh as well as from the setter, and the command event has to be
            // raised on the UI thread.
            Application.Dispatcher.BeginInvoke(new Action(() => {
                m_cmdDownload.RaiseCanExecuteChanged();
            }));
        }

        #endregion
    }
}
