/*
 * Declares a COM interface for a foot model that imports scan data from a reader, exports meshes
 * to a writer, saves and loads through a resource collection, and tracks dirty state and foot
 * side. Import, export, save, load and ReplaceData lack PreserveSig, so native failures in these
 * calls surface as exceptions.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Rig.Interop.Core.Model;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("ebdbc13f-bd47-4eac-923d-369d6055aa94")]
internal interface IFootModel
{
	[MethodImpl(MethodImplOptions.PreserveSig)]
	void Reset();

	[MethodImpl(MethodImplOptions.PreserveSig)]
	[return: MarshalAs(UnmanagedType.I1)]
	bool HasData();

	[MethodImpl(MethodImplOptions.PreserveSig)]
	[return: MarshalAs(UnmanagedType.I1)]
	bool IsDirty();

	[MethodImpl(MethodImplOptions.PreserveSig)]
	void SetDirtyState([In][MarshalAs(UnmanagedType.I1)] bool dirty);

	[MethodImpl(MethodImplOptions.PreserveSig)]
	[return: MarshalAs(UnmanagedType.I1)]
	bool IsCompatible();

	void ImportDigiData([In][MarshalAs(UnmanagedType.Interface)] object reader);

	void ExportMesh([In][MarshalAs(UnmanagedType.Interface)] object writer, [In][MarshalAs(UnmanagedType.U4)] MeshExportType exportMeshType);

	[MethodImpl(MethodImplOptions.PreserveSig)]
	void AutoPosition();

	void Save([In][MarshalAs(UnmanagedType.Interface)] object resourceCollection);

	void Load([In][MarshalAs(UnmanagedType.Interface)] object resourceCollection);

	/// <summary>
	/// The side crosses the boundary as a 4-byte unsigned value; a zero result maps to
	/// ShapeDesign.Unknown.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig)]
	[return: MarshalAs(UnmanagedType.U4)]
	ShapeDesign GetFootSide();

	[MethodImpl(MethodImplOptions.PreserveSig)]
	void SetFootSide([In][MarshalAs(UnmanagedType.U4)] ShapeDesign side);

	void ReplaceData([In][MarshalAs(UnmanagedType.Interface)] object reader);
}
