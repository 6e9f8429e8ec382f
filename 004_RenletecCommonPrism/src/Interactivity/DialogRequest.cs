using System;

namespace Renletec.Common.Prism.Interactivity
{
    /// <summary>
    /// A request from a view model to its view to show a modal dialog for a view model. The view
    /// that handles it shows the dialog and sets the code the dialog ended with.
    /// </summary>
    public class DialogRequest
    {
        public event EventHandler<DialogRequestEventArgs> Raised;

        /// <summary>
        /// Returns the dialog's result code; <see cref="DialogResult.Cancel"/> when no view
        /// showed it.
        /// </summary>
        public int ShowDialog(object viewModel)
        {
            var args = new DialogRequestEventArgs(viewModel);
            Raised?.Invoke(this, args);
            return args.Result;
        }
    }

    /// <summary>
    /// A dialog request: the view model as data, and the result the handler sets.
    /// </summary>
    public class DialogRequestEventArgs : InteractionRequestEventArgs
    {
        public DialogRequestEventArgs(object viewModel) : base(viewModel)
        {
            Result = DialogResult.Cancel;
        }

        public int Result { get; set; }
    }
}
