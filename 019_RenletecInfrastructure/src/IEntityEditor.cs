using System.Windows.Input;
using Renletec.DAL;

namespace Renletec.Infrastructure
{
    //
    // This interface expose a common interface for menus and toolbars.
    //
    public interface IEntityEditor
    {
        #region Commands

        /// <summary>
        /// Gets the command for opening an existing entity for editing.
        /// </summary>
        ICommand OpenCommand { get; }

        /// <summary>
        /// Gets the command for generating new entities.
        /// </summary>
        ICommand NewCommand { get; }

        /// <summary>
        /// Gets the command for removing entities.
        /// </summary>
        ICommand DeleteCommand { get; }

        /// <summary>
        /// Gets the command for copying entities.
        /// </summary>
        ICommand CopyCommand { get; }

        #endregion Commands

        #region Methods

        /// <summary>
        /// Saves all open changes.
        /// </summary>
        /// <returns>True on success, otherwise an exception is thrown.</returns>
        bool CommitChanges();

        #endregion Methods
    }
}
