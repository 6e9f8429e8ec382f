/*
 * Exposes a shortcut key binding's gesture as an observable value and writes every new gesture
 * straight back to the wrapped binding.
 */
using System.Windows.Input;

using Renletec.Services;
using Renletec.Common.Utility;

namespace Renletec.Infrastructure.Interactivity.ViewModels
{
    public class ShortcutKeyBindingViewModel : ObservableTypedValue<InputGesture>
    {
        public ShortcutKeyBindingViewModel(ShortcutKeyBinding keyBinding) : base(keyBinding.Gesture) {
            KeyBinding = keyBinding;
        }

        public override InputGesture Value {
            get => base.Value;
            set {
                base.Value = value;
                KeyBinding.Gesture = value;
            }
        }

        public ShortcutKeyBinding KeyBinding { get; private set; }

        public override bool Equals(object obj) {
            var vm = obj as ShortcutKeyBindingViewModel;
            // Two wrappers are equal when their KeyBinding values compare equal with ==, and the
            // hash code comes from the same binding, which keeps Equals and GetHashCode
            // consistent.
            return null != vm && (KeyBinding == vm.KeyBinding);
        }

        public override int GetHashCode()
        {
            return KeyBinding.GetHashCode();
        }
    }
}
