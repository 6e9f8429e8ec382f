/*
 * Selects the mesh kind for export; the aliases reuse the values 0, 1 and 2.
 */
namespace Rig.Interop.Core.Model;

public enum MeshExportType
{
	kMillMesh,
	kPrintMesh,
	kSTLMesh,
	Original = kMillMesh,
	WithGluing = kPrintMesh,
	General = kSTLMesh
}
