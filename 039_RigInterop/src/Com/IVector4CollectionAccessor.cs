/*
 * COM bindings, over IUnknown rather than IDispatch, for a resizable collection of vec4 values.
 * PreserveSig returns each native result as it is, so a failure is never turned into an exception.
 * Writes take the vec4 by reference, along with a caller-supplied tag pointer.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Rig.Interop.Core;

namespace Rig.Interop.Com;

[ComImport]
[Guid("fdb7f501-64f9-495d-a265-7f549e151117")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IVector4CollectionAccessor
{
	[MethodImpl(MethodImplOptions.PreserveSig)]
	[return: MarshalAs(UnmanagedType.U4)]
	int getSize();

	[MethodImpl(MethodImplOptions.PreserveSig)]
	void setSize([In][MarshalAs(UnmanagedType.U4)] int size, [In] IntPtr tag);

	/// <summary>
	/// The element comes back as a raw pointer, and the caller has to read the vec4 from it.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig)]
	IntPtr getValue([In][MarshalAs(UnmanagedType.U4)] int index);

	[MethodImpl(MethodImplOptions.PreserveSig)]
	void setValue([In][MarshalAs(UnmanagedType.U4)] int index, [In] ref vec4 value, [In] IntPtr tag);
}
