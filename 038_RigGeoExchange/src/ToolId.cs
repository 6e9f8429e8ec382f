/*
 * Tool identifiers, with -1 for no tool; Cutter and CutPoints alias cutter plane and align.
 */
namespace Rig.GeoExchange
{
    public enum ToolId
    {
        kToolNone = -1,
        kToolPosition = 0,
        kToolRotation,
        kToolAlign,
        kToolCutterPlane,
        Cutter = kToolCutterPlane,
        CutPoints = kToolAlign,
    }
}
