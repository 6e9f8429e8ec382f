/*
 * Declares a COM interface for a foot design model: automatic steps, shapes that are added, found
 * and removed by Guid, an optional milling block, and scaling and mirroring. Methods with
 * PreserveSig return the native value directly. The rest turn a failing HRESULT into an exception
 * and take their result from a trailing out parameter. Declaration order fixes the vtable slots,
 * so methods must not be moved or inserted.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Rig.Interop.Core.Model;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("aec941b4-b8d6-4fe4-a58a-e0206a8b1eb6")]
internal interface IFootDesignModel
{
	[MethodImpl(MethodImplOptions.PreserveSig)]
	void autoMarkup();

	[MethodImpl(MethodImplOptions.PreserveSig)]
	void autoArch();

	[MethodImpl(MethodImplOptions.PreserveSig)]
	void autoHeel();

	[MethodImpl(MethodImplOptions.PreserveSig)]
	void defineCplane();

	[MethodImpl(MethodImplOptions.PreserveSig)]
	void attachMillingBlock([In][Optional][MarshalAs(UnmanagedType.Interface)] object block);

	[MethodImpl(MethodImplOptions.PreserveSig)]
	void addFootShape([In][MarshalAs(UnmanagedType.Interface)] object shape, [In][MarshalAs(UnmanagedType.U4)] uint options);

	/// <summary>
	/// The Guid is passed by reference, so native code receives a pointer to it.
	/// </summary>
	[return: MarshalAs(UnmanagedType.Interface)]
	object findShape([In] ref Guid objectID);

	[MethodImpl(MethodImplOptions.PreserveSig)]
	void removeShape([In] ref Guid objectID);

	[MethodImpl(MethodImplOptions.PreserveSig)]
	void removeAllShapes();

	[return: MarshalAs(UnmanagedType.Interface)]
	object enumShapes();

	[MethodImpl(MethodImplOptions.PreserveSig)]
	[return: MarshalAs(UnmanagedType.I1)]
	bool hasMillingBlock();

	[return: MarshalAs(UnmanagedType.Interface)]
	object getMillingBlock();

	void resetProcessingModules([In][MarshalAs(UnmanagedType.Interface)] object modules);

	void scale([In] float planarFactor, [In] float depthFactor);

	void mirror();

	[MethodImpl(MethodImplOptions.PreserveSig)]
	void snapCupToBlock();

	[return: MarshalAs(UnmanagedType.Interface)]
	object CreatePrintingHardnessViewController();
}
