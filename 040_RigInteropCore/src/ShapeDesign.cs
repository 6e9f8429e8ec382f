namespace Rig.Interop.Core;

/// <summary>
/// Values start at 1, so 0 (Unknown) is not a valid side; they must match the native numbering.
/// Any is Left | Right.
/// </summary>
public enum ShapeDesign
{
	kShapeDesignLeft = 1,
	kShapeDesignRight,
	kShapeDesignAny,
	Unknown = 0,
	None = Unknown,
	NotSet = Unknown,
	Undefined = Unknown,
	kDesignUnspecified = Unknown,
	Top_3d = Unknown,
	Left = kShapeDesignLeft,
	LeftFoot = kShapeDesignLeft,
	kLeftDesign = kShapeDesignLeft,
	SHAPE_LEFTFOOT = kShapeDesignLeft,
	Foot_2D_Scan_Left = kShapeDesignLeft,
	Right = kShapeDesignRight,
	kRightDesign = kShapeDesignRight,
	SHAPE_RIGHTFOOT = kShapeDesignRight,
	Foot_2D_Scan_Right = kShapeDesignRight,
	Any = kShapeDesignAny,
	Both = kShapeDesignAny,
	Foot_2D_Scan = kShapeDesignAny
}
