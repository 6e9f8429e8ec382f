/*
 * Declares a COM string property; GetValue returns a raw pointer that the caller converts itself,
 * and SetValue sends a null-terminated UTF-16 string.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Rig.Interop.Core;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("bfc733ba-7e0a-4b56-9601-13223384188b")]
internal interface IStringProperty
{
	[MethodImpl(MethodImplOptions.PreserveSig)]
	[return: MarshalAs(UnmanagedType.I1)]
	bool IsReadOnly();

	[MethodImpl(MethodImplOptions.PreserveSig)]
	IntPtr GetValue();

	[MethodImpl(MethodImplOptions.PreserveSig)]
	void SetValue([In][MarshalAs(UnmanagedType.LPWStr)] string value);
}
