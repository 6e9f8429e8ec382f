/*
 * Holds the string keys under which dialog options are passed: window style, owner window,
 * close-button switch, resize mode, size-to-content mode and maximized display. The class is
 * internal, so only this assembly can use these keys.
 */
using System.Windows;

namespace Renletec.Infrastructure.Interactivity.Services
{
    internal static class DialogParameterNames
    {
        /// <summary>
        /// 窗口样式。
        /// </summary>
        public const string kWindowStyle = "WindowStyle";

        /// <summary>
        /// 窗口所属。
        /// </summary>
        public const string kOwnerWindow = "OwnerWindow";

        /// <summary>
        /// 启用默认关闭按钮。
        /// </summary>
        public const string kEnableCloseButton = "EnableCloseButton";

        // 来自System.Windows.ResizeMode
        public const string kResizeMode = "ResizeMode";

        // 来自System.Windows.SizeToContent
        public const string kSizeToContent = "SizeToContent";

        // 是否最大化显示窗口
        public const string kShowMaximized = "ShowMaximized";
    }
}
