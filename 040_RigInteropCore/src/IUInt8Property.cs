/*
 * Declares a COM property holding an unsigned byte, read and written directly; IsReadOnly returns
 * a one-byte bool, and all three calls skip HRESULT checks.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Rig.Interop.Core;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("b5626e05-0d75-4814-934c-3b36bb0cad83")]
internal interface IUInt8Property
{
	[MethodImpl(MethodImplOptions.PreserveSig)]
	[return: MarshalAs(UnmanagedType.I1)]
	bool IsReadOnly();

	[MethodImpl(MethodImplOptions.PreserveSig)]
	byte GetValue();

	[MethodImpl(MethodImplOptions.PreserveSig)]
	void SetValue([In] byte value);
}
