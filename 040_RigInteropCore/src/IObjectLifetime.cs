/*
 * Declares a COM interface whose one method, DestroyObject, takes no arguments and checks no
 * HRESULT.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Rig.Interop.Core;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("8d05f0fe-5466-478b-8857-d8745afbdcb4")]
public interface IObjectLifetime
{
	[MethodImpl(MethodImplOptions.PreserveSig)]
	void DestroyObject();
}
