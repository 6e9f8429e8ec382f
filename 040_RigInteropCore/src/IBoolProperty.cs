/*
 * Declares a COM interface for a boolean property that reports its read-only state and gets or
 * sets the value; each bool crosses the boundary as a single byte.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Rig.Interop.Core;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("b5626e05-0d75-4814-934c-3b36bb0cad87")]
internal interface IBoolProperty
{
	[MethodImpl(MethodImplOptions.PreserveSig)]
	[return: MarshalAs(UnmanagedType.I1)]
	bool IsReadOnly();

	[MethodImpl(MethodImplOptions.PreserveSig)]
	[return: MarshalAs(UnmanagedType.I1)]
	bool GetValue();

	[MethodImpl(MethodImplOptions.PreserveSig)]
	void SetValue([In][MarshalAs(UnmanagedType.I1)] bool value);
}
