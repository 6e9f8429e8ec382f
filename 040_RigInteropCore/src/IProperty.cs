/*
 * Declares a COM interface with only IsReadOnly; the typed property interfaces redeclare this
 * method instead of deriving from it.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Rig.Interop.Core;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("64852889-8756-4580-849e-b5fbd25cfa78")]
internal interface IProperty
{
	[MethodImpl(MethodImplOptions.PreserveSig)]
	[return: MarshalAs(UnmanagedType.I1)]
	bool IsReadOnly();
}
