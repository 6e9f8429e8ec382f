/*
 * Five hardness levels, from 0 (very soft) to 4 (very hard); the short names are aliases for the
 * same values.
 */
namespace Rig.Interop.Core.Model;

public enum PrintHardness
{
	kHardnessVerySoft,
	kHardnessSoft,
	kHardnessNormal,
	kHardnessHard,
	kHardnessVeryHard,
	VerySoft = kHardnessVerySoft,
	Soft = kHardnessSoft,
	Normal = kHardnessNormal,
	Hard = kHardnessHard,
	VeryHard = kHardnessVeryHard
}
