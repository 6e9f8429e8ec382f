using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Renletec.Style.Controls
{
    /// <summary>
    /// Base of the program's windows and dialogs. The user closes it from the title bar, the system
    /// menu or Alt+F4 unless <see cref="EnableCloseButton"/> is false; closing it from code always
    /// works.
    /// </summary>
    public class ChromelessWindow : Window
    {
        public static readonly DependencyProperty EnableCloseButtonProperty =
            DependencyProperty.Register(nameof(EnableCloseButton), typeof(bool), typeof(ChromelessWindow),
                new PropertyMetadata(true, (d, e) => ((ChromelessWindow)d).UpdateCloseButton()));

        /// <summary>
        /// False greys the close button and the system menu's Close item, which also turns off
        /// Alt+F4.
        /// </summary>
        public bool EnableCloseButton
        {
            get { return (bool)GetValue(EnableCloseButtonProperty); }
            set { SetValue(EnableCloseButtonProperty, value); }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            UpdateCloseButton();
        }

        /// <summary>
        /// Before the window has a handle there is no system menu yet; OnSourceInitialized applies
        /// the value then.
        /// </summary>
        private void UpdateCloseButton()
        {
            var handle = new WindowInteropHelper(this).Handle;
            var menu = handle != IntPtr.Zero ? GetSystemMenu(handle, false) : IntPtr.Zero;
            if (menu != IntPtr.Zero)
            {
                EnableMenuItem(menu, SC_CLOSE, MF_BYCOMMAND | (EnableCloseButton ? MF_ENABLED : MF_GRAYED));
            }
        }

        private const uint SC_CLOSE = 0xF060;
        private const uint MF_BYCOMMAND = 0x0000;
        private const uint MF_ENABLED = 0x0000;
        private const uint MF_GRAYED = 0x0001;

        [DllImport("user32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll")]
        private static extern int EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);
    }
}
