namespace Rig.Interop.Core;

/// <summary>
/// Values start at 1, so 0 is not a valid side; they must match the native numbering.
/// </summary>
public enum ShapeDesign
{
	kShapeDesignLeft = 1,
	kShapeDesignRight,
	kShapeDesignAny
}
