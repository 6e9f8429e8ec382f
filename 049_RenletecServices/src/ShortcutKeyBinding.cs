using System.Windows.Input;

namespace Renletec.Services
{
    /// <summary>
    /// A keyboard shortcut: a command with a gesture the user can change, known by ID and shown
    /// under a group.
    /// </summary>
    public class ShortcutKeyBinding : InputBinding
    {
        /// <summary>The gesture is set later (InputBinding's own constructor needs one).</summary>
        public ShortcutKeyBinding(string id, ICommand command)
        {
            ID = id;
            Command = command;
        }

        public string ID { get; }

        /// <summary>The <see cref="ShortcutGroupDescriptor.ID"/> of the group it is shown under.</summary>
        public string GroupID { get; set; }

        public string DisplayName { get; set; }
    }
}
