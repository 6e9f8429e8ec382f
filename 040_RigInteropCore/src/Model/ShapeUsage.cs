/*
 * Three shape usage values, 0 to 2; they are sequential, not bit flags.
 */
namespace Rig.Interop.Core.Model;

public enum ShapeUsage
{
	kShapeUsageGeometry,
	kShapeUsageMask,
	kShapeUsageGeometryMask
}
