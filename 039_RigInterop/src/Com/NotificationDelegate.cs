/*
 * Notification callback: source marshaled as IUnknown, message as a raw pointer, plus severity.
 */
using System;
using System.Runtime.InteropServices;

namespace Rig.Interop.Com;

public delegate void NotificationDelegate([MarshalAs(UnmanagedType.IUnknown)] object source, IntPtr message, NotificationSeverity severity);
