namespace Renletec.BA.Common.ViewModels
{
    using System.Windows.Input;

    /// <summary>
    /// A simplified version of <see cref="StateViewModel"/> to be used for warnings or non complex messages.
    /// </summary>
    public class SimpleStateViewModel : StateViewModel
    {
        /// <summary>
        /// This command replaces the root close command, so the root forwards both CanExecute and
        /// Execute here.
        /// </summary>
        private readonly Prism.Commands.DelegateCommand m_cmdClose;
        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleStateViewModel"/> class.
        /// </summary>
        /// <param name="root">Root installer component of this application.</param>
        protected SimpleStateViewModel(RootViewModel root) : base(root)
        {
            m_cmdClose = new Prism.Commands.DelegateCommand(this.OnCloseExecute, this.OnCloseCanExecute);
        }

        /// <summary>
        /// Gets the close command.
        /// </summary>
        public override ICommand CloseCommand
        {
            get { return m_cmdClose; }
        }

        /// <summary>
        /// Whether can execute close command or not.
        /// </summary>
        /// <returns>True if can execute; otherwise, <see langword="false"/>.</returns>
        protected virtual bool OnCloseCanExecute()
        {
            // Simple pages can always be closed, even while the root is busy.
            return true;
        }

        /// <summary>
        /// Executes close command.
        /// </summary>
        protected virtual void OnCloseExecute()
        {
            CloseView();
        }

    }
}
