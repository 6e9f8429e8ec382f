/*
 * Declares a COM interface that exposes only an object's Guid identifier, returned directly
 * because the method uses PreserveSig.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Rig.Interop.Core;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("97c08c57-3253-49a4-a295-1071feb06e52")]
public interface IObject
{
	[MethodImpl(MethodImplOptions.PreserveSig)]
	[return: MarshalAs(UnmanagedType.LPStruct)]
	Guid GetObjectID();
}
