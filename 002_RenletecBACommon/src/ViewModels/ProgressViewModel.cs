using Renletec.BA.Common.Interactivity;
using Renletec.RenletecBA.Packaging;
using System;
using System.Windows;
using WixToolset.BootstrapperApplicationApi;

namespace Renletec.BA.Common.ViewModels
{
    /// <summary>
    /// Encapsulates the view model for the progress state.
    /// </summary>
    public class ProgressViewModel : StateViewModel
    {
        private int m_progress;
        private int m_cacheProgress;
        private string m_packageName = string.Empty;
        private string m_cachePackageName = string.Empty;
        private string m_message = string.Empty;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the ProgressViewModel class.
        /// </summary>
        /// <param name="rootModel">The parent root view model.</param>
        public ProgressViewModel(RootViewModel rootModel)
            : base(rootModel)
        {
            IsCaching = false;
            IsExecuting = false;

            // Every engine event is subscribed once, when the view model is built, and the
            // subscriptions stay for the whole life of the view model; these handlers run on the
            // engine's thread rather than the UI thread.
            Application.ExecuteMsiMessage += new EventHandler<ExecuteMsiMessageEventArgs>(Root_ExecuteMsiMessage);
            Application.ExecuteProgress += new EventHandler<ExecuteProgressEventArgs>(Root_ExecuteProgress);
            Application.Progress += new EventHandler<ProgressEventArgs>(Root_Progress);
            Application.ExecutePackageBegin += new EventHandler<ExecutePackageBeginEventArgs>(Root_ExecutePackageBegin);
            Application.ExecutePackageComplete += new EventHandler<ExecutePackageCompleteEventArgs>(Root_ExecutePackageComplete);
            Application.CacheVerifyBegin += new EventHandler<CacheVerifyBeginEventArgs>(Root_CacheVerifyBegin);
            // The three cache-complete events share one handler through the common StatusEventArgs
            // base, since each one only clears the package name.
            Application.CacheVerifyComplete += new EventHandler<CacheVerifyCompleteEventArgs>(Root_DefaultCacheCompleteAction);
            Application.CacheAcquireBegin += new EventHandler<CacheAcquireBeginEventArgs>(Root_CacheAcquireBegin);
            Application.CacheAcquireComplete += new EventHandler<CacheAcquireCompleteEventArgs>(Root_DefaultCacheCompleteAction);
            Application.CachePackageBegin += new EventHandler<CachePackageBeginEventArgs>(Root_CachePackageBegin);
            Application.CachePackageComplete += new EventHandler<CachePackageCompleteEventArgs>(Root_DefaultCacheCompleteAction);
            Application.CacheAcquireProgress += new EventHandler<CacheAcquireProgressEventArgs>(Root_CacheAcquireProgress);
            Application.CacheBegin += new EventHandler<CacheBeginEventArgs>(Root_CacheBegin);
            Application.CacheComplete += new EventHandler<CacheCompleteEventArgs>(Root_CacheComplete);
            Application.ExecuteBegin += new EventHandler<ExecuteBeginEventArgs>(Root_ExecuteBegin);
            Application.ExecuteComplete += new EventHandler<ExecuteCompleteEventArgs>(Root_ExecuteComplete);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the progress of the current action.
        /// </summary>
        public int Progress
        {
            get
            {
                return m_progress;
            }
            private set
            {
                m_progress = value;

                NotifyPropertyChanged("Progress");
            }
        }

        /// <summary>
        /// Gets the progress of the cache operation.
        /// </summary>
        public int CacheProgress
        {
            get
            {
                return m_cacheProgress;
            }
            private set
            {
                m_cacheProgress = value;

                NotifyPropertyChanged("CacheProgress");
            }
        }

        /// <summary>
        /// Gets the name of the package being cached.
        /// </summary>
        public string CachePackageName
        {
            get
            {
                return m_cachePackageName;
            }
            private set
            {
                m_cachePackageName = value;

                NotifyPropertyChanged("CachePackageName");
            }
        }

        /// <summary>
        /// Gets the name of the package being executed.
        /// </summary>
        public string ExecutePackageName
        {
            get
            {
                return m_packageName;
            }
            private set
            {
                m_packageName = value;

                NotifyPropertyChanged("ExecutePackageName");
            }
        }

        /// <summary>
        /// Gets the message of the current action.
        /// </summary>
        public string Message
        {
            get
            {
                return m_message;
            }
            private set
            {
                m_message = value;

                NotifyPropertyChanged("Message");
            }
        }

        /// <summary>
        /// Gets whether caching is in progress.
        /// </summary>
        public bool IsCaching { get; private set; }

        /// <summary>
        /// Gets whether execution is in progress.
        /// </summary>
        public bool IsExecuting { get; private set; }

        /// <summary>
        /// Gets the action being executed.
        /// </summary>
        public string ExecuteAction { get; private set; }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Called as overall progress is updated.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">Additional arguments for the event.</param>
        private void Root_Progress(object sender, ProgressEventArgs e)
        {
            lock (SyncRoot)
            {
                Progress = e.OverallPercentage;
                // The engine asks for cancellation on each progress callback, so setting Cancel
                // here is how a user's cancel reaches it.
                e.Cancel = RootModel.IsCanceled;
            }
        }

        /// <summary>
        /// Called as execution progress is updated.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">Additional arguments for the event.</param>
        private void Root_ExecuteProgress(object sender, ExecuteProgressEventArgs e)
        {
            lock (SyncRoot)
            {
                // Only an embedded bundle forwards its progress to the parent bundle; the second
                // value sent is the overall progress recorded by Root_Progress.
                if (Application.Command.Display == Display.Embedded)
                {
                    // Pass progress from the primary to embedded UI.
                    Application.Engine.SendEmbeddedProgress(e.ProgressPercentage, Progress);
                }

                // Update the cancel state in case it was canceled.
                e.Cancel = RootModel.IsCanceled;
            }
        }

        /// <summary>
        /// Called as MSI sends a message.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">Additional arguments for the event.</param>
        private void Root_ExecuteMsiMessage(object sender, ExecuteMsiMessageEventArgs e)
        {
            lock (SyncRoot)
            {
                // Once the user has cancelled, each MSI message is answered with Cancel, and no
                // warning box is shown.
                if (RootModel.IsCanceled)
                {
                    e.Result = Result.Cancel;
                }
                else
                {
                    e.Result = Result.Ok;

                    // Handle whether this is an action message.
                    if (InstallMessage.ActionStart == e.MessageType && 2 <= e.Data.Count)
                    {
                        Message = e.Data[1];
                    }
                    else if (InstallMessage.Warning == e.MessageType) // handle specific messages.
                    {
                        // The button set comes from MSI's UI hint, so the buttons match the
                        // choices MSI expects in reply.
                        MessageBoxButton buttons = MsiApi.UIHintToMessageBoxButton(e.UIHint);
                        MessageBoxResult result = MessageBoxResult.None;

                        // Invoke waits on purpose, because MSI cannot continue until it has the
                        // user's answer, and the box must be built on the UI thread.
                        Application.Dispatcher.Invoke(new Action(() =>
                        {
                            // The default result passed in is None, so closing the box without a
                            // choice sends Result.None back to MSI.
                            result = RootModel.ShowMessageBox(e.Message, buttons, MessageBoxImage.Warning, result);
                        }));

                        // Any other result, such as Abort, Retry or Ignore, matches no case, so it
                        // falls back to the Ok set earlier.
                        switch (result)
                        {
                            case MessageBoxResult.Cancel:
                                e.Result = Result.Cancel;
                                break;
                            case MessageBoxResult.No:
                                e.Result = Result.No;
                                break;
                            case MessageBoxResult.None:
                                e.Result = Result.None;
                                break;
                            case MessageBoxResult.OK:
                                e.Result = Result.Ok;
                                break;
                            case MessageBoxResult.Yes:
                                e.Result = Result.Yes;
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called when a package begins executing.
        /// </summary>
        /// <param name="sender">The sender of this event.</param>
        /// <param name="e">Additional arguments for this event.</param>
        private void Root_ExecutePackageBegin(object sender, ExecutePackageBeginEventArgs e)
        {
            lock (SyncRoot)
            {
                // The cancel state set here may be overwritten below when a package is skipped.
                e.Cancel = RootModel.IsCanceled;

                if (e.ShouldExecute)
                {
                    ExecutePackageName = Application.GetPackageDisplayName(e.PackageId);
                    RootModel.CurrentExecutingPackage = e.PackageId;
                }
                else
                {
                    // A skipped package whose planned action is Install cancels the run; any other
                    // skipped action lets it continue.
                    e.Cancel = (ActionState.Install == e.Action);
                }
            }
        }

        /// <summary>
        /// Called when a package finishes executing.
        /// </summary>
        /// <param name="sender">The sender of this event.</param>
        /// <param name="e">Additional arguments for this event.</param>
        private void Root_ExecutePackageComplete(object sender, ExecutePackageCompleteEventArgs e)
        {
            lock (SyncRoot)
            {
                // Packages run one after another, so clearing the name and the last action message
                // keeps stale text off the screen between packages.
                ExecutePackageName = string.Empty; // clear the current package name since we're always executing sequentially.
                Message = string.Empty;
            }
        }

        /// <summary>
        /// Called when a package begins caching.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">Additional arguments for the event.</param>
        private void Root_CachePackageBegin(object sender, CachePackageBeginEventArgs e)
        {
            lock (SyncRoot)
            {
                CachePackageName = Application.GetPackageDisplayName(e.PackageId);
                e.Cancel = RootModel.IsCanceled;
            }
        }

        /// <summary>
        /// Called when cache acquire begins.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">Additional arguments for the event.</param>
        private void Root_CacheAcquireBegin(object sender, CacheAcquireBeginEventArgs e)
        {
            lock (SyncRoot)
            {
                CachePackageName = Application.GetPackageDisplayName(e.PackageOrContainerId);
                e.Cancel = RootModel.IsCanceled;
            }
        }

        /// <summary>
        /// Called when cache verify begins.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">Additional arguments for the event.</param>
        private void Root_CacheVerifyBegin(object sender, CacheVerifyBeginEventArgs e)
        {
            lock (SyncRoot)
            {
                CachePackageName = Application.GetPackageDisplayName(e.PackageOrContainerId);
                e.Cancel = RootModel.IsCanceled;
            }
        }

        /// <summary>
        /// Called when a package finishes caching.
        /// </summary>
        /// <param name="sender">The sender of this event.</param>
        /// <param name="e">Additional arguments for this event.</param>
        private void Root_DefaultCacheCompleteAction(object sender, StatusEventArgs e)
        {
            lock (SyncRoot)
            {
                CachePackageName = string.Empty; // clear the current package name since we're always caching sequentially.
            }
        }

        /// <summary>
        /// Called as cache progress is updated.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">Additional arguments for the event.</param>
        private void Root_CacheAcquireProgress(object sender, CacheAcquireProgressEventArgs e)
        {
            lock (SyncRoot)
            {
                // The name is set again on each progress event, because acquire progress can
                // switch between packages and containers.
                CachePackageName = Application.GetPackageDisplayName(e.PackageOrContainerId);
                CacheProgress = e.OverallPercentage;
                e.Cancel = RootModel.IsCanceled;
            }
        }

        /// <summary>
        /// Called as execution begins.
        /// </summary>
        /// <param name="sender">The sender of this event.</param>
        /// <param name="e">Additional arguments for this event.</param>
        private void Root_ExecuteBegin(object sender, ExecuteBeginEventArgs e)
        {
            lock (SyncRoot)
            {
                IsExecuting = true;
                e.Cancel = RootModel.IsCanceled;

                // IsExecuting and IsCaching have auto setters, so their change notifications are
                // raised here by hand.
                NotifyPropertyChanged("IsExecuting");
            }
        }

        /// <summary>
        /// Called when execution completes.
        /// </summary>
        /// <param name="sender">The sender of this event.</param>
        /// <param name="e">Additional arguments for this event.</param>
        private void Root_ExecuteComplete(object sender, ExecuteCompleteEventArgs e)
        {
            lock (SyncRoot)
            {
                IsExecuting = false;

                NotifyPropertyChanged("IsExecuting");
            }
        }

        /// <summary>
        /// Called when package caching begins.
        /// </summary>
        /// <param name="sender">The sender of this event.</param>
        /// <param name="e">Additional arguments for this event.</param>
        private void Root_CacheBegin(object sender, CacheBeginEventArgs e)
        {
            lock (SyncRoot)
            {
                IsCaching = true;
                e.Cancel = RootModel.IsCanceled;

                NotifyPropertyChanged("IsCaching");
            }
        }

        /// <summary>
        /// Called when package caching completes.
        /// </summary>
        /// <param name="sender">The sender of this event.</param>
        /// <param name="e">Additional arguments for this event.</param>
        private void Root_CacheComplete(object sender, CacheCompleteEventArgs e)
        {
            lock (SyncRoot)
            {
                IsCaching = false;

                NotifyPropertyChanged("IsCaching");
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Refreshes data passively during quick operations.
        /// </summary>
        /// <remarks>
        /// Override Refresh to reset custom data.
        /// </remarks>
        public override void Refresh()
        {
            // Base refresh runs first, and then the state is reset to zero and empty so that a new
            // Apply does not show the last run's values.
            base.Refresh();
            CachePackageName = string.Empty;
            ExecutePackageName = string.Empty;

            Message = string.Empty;
            Progress = 0;
            CacheProgress = 0;

            IsCaching = false;
            IsExecuting = false;

            NotifyPropertyChanged("IsExecuting");
            NotifyPropertyChanged("IsCaching");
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

            // Update the execution action based on the planned action.
            string actionText = string.Empty;

            // Any planned action without a case here, such as Layout, leaves actionText empty, so
            // ExecuteAction shows only ":".
            switch (RootModel.PlannedAction)
            {
                case LaunchAction.Install:
                    actionText = Resources.Strings.ID_ACTION_INSTALL;
                    break;

                case LaunchAction.Uninstall:
                    actionText = Resources.Strings.ID_ACTION_UNINSTALL;
                    break;

                case LaunchAction.Modify:
                    actionText = Resources.Strings.ID_ACTION_MODIFY;
                    break;

                case LaunchAction.Repair:
                    actionText = Resources.Strings.ID_ACTION_REPAIR;
                    break;

                case LaunchAction.UpdateReplace:
                case LaunchAction.UpdateReplaceEmbedded:
                    actionText = Resources.Strings.ID_ACTION_UPGRADE;
                    break;
            }

            // Example: an Install shows its action text with a colon after it, as the label placed
            // before the package name.
            ExecuteAction = string.Format("{0}:", actionText);

            NotifyPropertyChanged("ExecuteAction");
        }

        #endregion

    }
}
