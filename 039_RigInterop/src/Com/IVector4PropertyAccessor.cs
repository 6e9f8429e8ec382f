/*
 * Single-value counterpart of the collection accessor. Reads return a raw pointer, and writes pass
 * the vec4 by reference along with a tag pointer.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Rig.Interop.Core;

namespace Rig.Interop.Com;

[ComImport]
[Guid("cf2efc70-2fc1-4b11-9f99-42859da02833")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IVector4PropertyAccessor
{
	[MethodImpl(MethodImplOptions.PreserveSig)]
	IntPtr getValue();

	[MethodImpl(MethodImplOptions.PreserveSig)]
	void setValue([In] ref vec4 value, [In] IntPtr tag);
}
