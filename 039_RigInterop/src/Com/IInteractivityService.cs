/*
 * Binds a service with message, popup and waiting-cursor calls, passing the WPF MessageBox enums
 * as 32-bit integers.
 */
namespace Rig.Interop.Com;

using System;
using System.Runtime.InteropServices;
using System.Windows;

using UnmanagedType = System.Runtime.InteropServices.UnmanagedType;
using GuidAttribute = System.Runtime.InteropServices.GuidAttribute;

[ComImport,
    Guid("dd837c8e-63c3-4ac2-a713-9e8e33799abc"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]

public interface IInteractivityService
{
    /// <summary>
    /// PreserveSig returns the native int directly as a MessageBoxResult, so a failure raises no
    /// exception.
    /// </summary>
    [PreserveSig]
    [return: MarshalAs(UnmanagedType.I4)]
    MessageBoxResult ShowMessage([In, MarshalAs(UnmanagedType.LPWStr)] string message,
                          [In, MarshalAs(UnmanagedType.I4)] MessageBoxButton buttons,
                          [In, MarshalAs(UnmanagedType.I4)] MessageBoxImage image,
                          [In, MarshalAs(UnmanagedType.I4)] MessageBoxResult defaultResult,
                          [In, Optional, MarshalAs(UnmanagedType.LPWStr)] string errorInfo);

    void ShowPopup([In, MarshalAs(UnmanagedType.LPWStr)] string message);

    /// <summary>
    /// Bool is the four-byte Win32 BOOL, unlike the one-byte I1 used in other bindings.
    /// </summary>
    void ShowWaitingCursor([In, MarshalAs(UnmanagedType.Bool)] bool show);
}
