/*
 * Keeps a registry of keyboard shortcuts and their named groups, saves each shortcut's key gesture
 * in the user settings, and copies the registered shortcuts into WPF input binding collections.
 * Shortcuts and groups live in two dictionaries keyed by ID. Group descriptors work out their
 * members on demand from the shortcut dictionary instead of storing them. When the application
 * startup command runs, saved gestures are loaded and an UpdateKeyBindingsEvent is published. The
 * same event follows every Save, so listeners can call UpdateBindings to refresh their own
 * bindings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using Renletec.Common.Prism.Services;
using Renletec.Services;
using Prism.Commands;
using Prism.Events;

namespace Renletec.Infrastructure.Interactivity.Services
{
    public class RenletecKeyBindingService : IKeyBindingService, ISettingsProvider
    {
        readonly IEventAggregator _eventAggregator;
        readonly ISettingsManager _settingsManager;

        const string kGroupKeyName = "Keyboard";
        readonly Dictionary<string, ShortcutGroupDescriptor> _groups = new Dictionary<string, ShortcutGroupDescriptor>();
        readonly Dictionary<string, ShortcutKeyBinding> _shortcuts = new Dictionary<string, ShortcutKeyBinding>();

        public RenletecKeyBindingService(IEventAggregator eventAggregator, IApplicationService appService, ISettingsManager settingsManager)
        {
            _eventAggregator = eventAggregator;
            _settingsManager = settingsManager;

            appService.StartupCommand.RegisterCommand(new DelegateCommand(OnApplicationStartup));

            // These read-only views wrap the live dictionaries, so later registrations show up in
            // them, while writes through them throw NotSupportedException.
            Shortcut = new System.Collections.ObjectModel.ReadOnlyDictionary<string, ShortcutKeyBinding>(_shortcuts);
            Group = new System.Collections.ObjectModel.ReadOnlyDictionary<string, ShortcutGroupDescriptor>(_groups);
        }

        /// <summary>
        /// Group membership is not stored: every read of Shortcuts or IsEmpty rescans all
        /// registered shortcuts and compares each GroupID to the group ID ignoring case, so a
        /// shortcut registered after its group still appears.
        /// </summary>
        class ShortcutGroupImpl : ShortcutGroupDescriptor
        {
            readonly IKeyBindingService _service;

            public ShortcutGroupImpl(string groupID, IKeyBindingService service) : base(groupID) => _service = service;

            public override IEnumerable<ShortcutKeyBinding> Shortcuts => _service.Shortcuts.Where(BelongsToGroup);
            public override bool IsEmpty => !_service.Shortcuts.Any(BelongsToGroup);

            private bool BelongsToGroup(ShortcutKeyBinding s)
                => ID.Equals(s.GroupID, StringComparison.OrdinalIgnoreCase);
        }

        #region IKeyBindingService interface
        public IEnumerable<ShortcutKeyBinding> Shortcuts => _shortcuts.Values;
        public IEnumerable<ShortcutGroupDescriptor> Groups => _groups.Values;
        public IDictionary<string, ShortcutKeyBinding> Shortcut { get; private set; }
        public IDictionary<string, ShortcutGroupDescriptor> Group { get; private set; }
        public ShortcutGroupDescriptor RegisterGroup(string groupID)
        {
            // Registering an ID that already exists returns the stored descriptor, so repeated
            // calls share one group object.
            if (!_groups.TryGetValue(groupID, out ShortcutGroupDescriptor group))
            {
                group = new ShortcutGroupImpl(groupID, this);
                _groups.Add(group.ID, group);
            }
            return group;
        }
        static readonly Type kShortcutKeyBindingType = typeof(ShortcutKeyBinding);
        public ShortcutKeyBinding RegisterShortcut(ShortcutKeyBinding shortcut)
        {
            if (shortcut == null)
            {
                throw new ArgumentNullException(nameof(shortcut));
            }
            // A duplicate ID throws instead of replacing the entry, so the first registration of
            // an ID is kept.
            if (_shortcuts.ContainsKey(shortcut.ID))
            {
                throw new ArgumentException("Shortcut already exists.");
            }
            _shortcuts.Add(shortcut.ID, shortcut);
            return shortcut;
        }
        public void UpdateBindings(InputBindingCollection bindings)
        {
            if (bindings == null)
            {
                throw new ArgumentNullException(nameof(bindings));
            }

            // Only entries whose exact runtime type is ShortcutKeyBinding are dropped, so other
            // bindings, including subclasses of it, are kept. Clearing and re-adding means
            // repeated calls replace the old shortcut entries instead of duplicating them. The
            // kept bindings come first and all registered shortcuts follow.
            var oldBindings = new List<InputBinding>(bindings.Count);
            foreach (InputBinding inputBinding in bindings)
            {
                if (inputBinding.GetType() != kShortcutKeyBindingType)
                {
                    oldBindings.Add(inputBinding);
                }
            }

            bindings.Clear();
            bindings.AddRange(oldBindings);
            bindings.AddRange(_shortcuts.Values);
        }
        #endregion

        /// <summary>
        /// This is captured once, when the type is initialized, so Load's work is posted to the
        /// context that was current on the thread that first used the type.
        /// </summary>
        static readonly SynchronizationContext _syncCtx = SynchronizationContext.Current;
        public void Load(ISettingsManager manager)
        {
            // The gesture update is posted rather than run inline, so Load returns before any
            // gesture has changed.
            _syncCtx.Post(_ =>
            {
                var settings = manager.UserSettings;
                foreach (var shortcut in Shortcuts.Where((ShortcutKeyBinding s) => s.Gesture is KeyGesture))
                {
                    // uint.MaxValue is the fallback when nothing is stored for this ID, and such
                    // shortcuts keep their current gesture. Otherwise the word is split the way
                    // Save packed it: for 0x2002C, the low word 0x2C gives Key.A and the high word
                    // 2 gives ModifierKeys.Control.
                    uint gesture = settings.Read(kGroupKeyName, shortcut.ID, uint.MaxValue);
                    if (gesture != uint.MaxValue)
                    {
                        shortcut.Gesture = new KeyGesture((Key)(gesture & 0xffffu), (ModifierKeys)(gesture >> 16));
                    }
                }
            }, null);
        }

        public bool Save(ISettingsManager manager)
        {
            var settings = manager.UserSettings;
            foreach (var shortcut in Shortcuts.Where((ShortcutKeyBinding s) => s.Gesture is KeyGesture))
            {
                var gesture = (KeyGesture)shortcut.Gesture;
                // Compiled gesture as an unsigned integer: key in the low word, modifiers in the high word.
                uint keyGesture = ((uint)gesture.Key)
                                | ((uint)gesture.Modifiers << 16);
                settings.Write(kGroupKeyName, shortcut.ID, keyGesture);
            }

            // Raise notification event for other services to hear about our key map changes.
            _eventAggregator?.GetEvent<UpdateKeyBindingsEvent>().Publish(this);
            return false;
        }

        /// <summary>
        /// This runs when the application's startup command executes, because the constructor
        /// registered it there. Without a settings manager the default gestures stay in place and
        /// only the event is published.
        /// </summary>
        void OnApplicationStartup()
        {
            if (_settingsManager != null)
            {
                Load(_settingsManager);
            }
            
            // Raise notification event for other services to hear about our key map changes.
            _eventAggregator?.GetEvent<UpdateKeyBindingsEvent>().Publish(this);
        }
    }
}
