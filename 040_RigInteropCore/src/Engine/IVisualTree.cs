/*
 * Declares a COM interface that returns an object's Guid identifier and a raw pointer to a
 * modeling space, both read directly without HRESULT translation.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Rig.Interop.Core.Engine;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("904e0af7-c36a-4eb3-abfb-e7e82f2b349a")]
public interface IVisualTree
{
	[MethodImpl(MethodImplOptions.PreserveSig)]
	[return: MarshalAs(UnmanagedType.LPStruct)]
	Guid GetObjectID();

	[MethodImpl(MethodImplOptions.PreserveSig)]
	IntPtr GetModelingSpace();
}
