namespace Renletec.Infrastructure.Models
{
    /// <summary>
    /// Defines a common interface for context menu view models.
    /// </summary>
    public interface IContextMenuViewModel
    {
        /// <summary>
        /// Gets the XML text of the menu.
        /// </summary>
        string UxSchema { get; }

        /// <summary>
        /// Initializes the view model for a specific target.
        /// </summary>
        /// <param name="target">Target object</param>
        void Initialize(object target);

        /// <summary>
        /// Called when the menu opens.
        /// </summary>
        void OnOpenMenu();

        /// <summary>
        /// Called when the menu is closed.
        /// </summary>
        void OnCloseMenu();
    }
}
