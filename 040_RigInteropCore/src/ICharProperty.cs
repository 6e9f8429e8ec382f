/*
 * Declares a COM interface for a character property with a read-only check, getter and setter; the
 * character is marshalled as a single byte, not a two-byte UTF-16 unit.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Rig.Interop.Core;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("b5626e05-0d75-4814-934c-3b36bb0cad86")]
internal interface ICharProperty
{
	[MethodImpl(MethodImplOptions.PreserveSig)]
	[return: MarshalAs(UnmanagedType.I1)]
	bool IsReadOnly();

	[MethodImpl(MethodImplOptions.PreserveSig)]
	[return: MarshalAs(UnmanagedType.I1)]
	char GetValue();

	[MethodImpl(MethodImplOptions.PreserveSig)]
	void SetValue([In][MarshalAs(UnmanagedType.I1)] char value);
}
