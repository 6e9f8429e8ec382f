using System.Collections.Generic;

namespace Renletec.Services
{
    /// <summary>
    /// A named group of shortcuts; the key binding service says which shortcuts belong to it.
    /// </summary>
    public abstract class ShortcutGroupDescriptor
    {
        protected ShortcutGroupDescriptor(string id)
        {
            ID = id;
        }

        public string ID { get; }

        public string DisplayName { get; set; }

        public abstract IEnumerable<ShortcutKeyBinding> Shortcuts { get; }

        public abstract bool IsEmpty { get; }
    }
}
