namespace Renletec.BA.Common.ViewModels
{
    /// <summary>
    /// Encapsulates the view model for the initialization state.
    /// </summary>
    public class InitializeViewModel : StateViewModel
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the InitializeViewModel class.
        /// </summary>
        /// <param name="root">The parent root view model.</param>
        public InitializeViewModel(RootViewModel root) : base(root)
        {
        }

        #endregion

    }
}
