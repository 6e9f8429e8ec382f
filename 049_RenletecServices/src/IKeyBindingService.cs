using System.Collections.Generic;
using System.Windows.Input;

namespace Renletec.Services
{
    /// <summary>
    /// Keyboard shortcuts of the program, by ID, in groups by ID; pushed into a window's input
    /// bindings with <see cref="UpdateBindings"/>.
    /// </summary>
    public interface IKeyBindingService
    {
        IEnumerable<ShortcutKeyBinding> Shortcuts { get; }

        IEnumerable<ShortcutGroupDescriptor> Groups { get; }

        /// <summary>Shortcuts by ID; an unknown ID throws KeyNotFoundException.</summary>
        IDictionary<string, ShortcutKeyBinding> Shortcut { get; }

        /// <summary>Returns the group of that ID, registering it first when it is new.</summary>
        ShortcutGroupDescriptor RegisterGroup(string groupID);

        /// <summary>Returns the shortcut it was given, so calls can be chained.</summary>
        ShortcutKeyBinding RegisterShortcut(ShortcutKeyBinding shortcut);

        void UpdateBindings(InputBindingCollection bindings);
    }
}
