/*
 * Registers and unregisters a native change callback that is passed as a function pointer.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Rig.Interop.Core;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("127e6b1d-991a-46f2-b4c9-20b3ba238fda")]
internal interface IPropertyEvents
{
	/// <summary>
	/// Keep the delegate referenced until it is detached; otherwise garbage collection may free it
	/// while native code still holds its pointer.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig)]
	void AttachPropertyChanged([In][MarshalAs(UnmanagedType.FunctionPtr)] PropertyChangedDelegate d);

	[MethodImpl(MethodImplOptions.PreserveSig)]
	void DetachPropertyChanged([In][MarshalAs(UnmanagedType.FunctionPtr)] PropertyChangedDelegate d);
}
