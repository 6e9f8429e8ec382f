/*
 * Bit flags for overlay options; only 3D modulation support is defined.
 */
using System;

namespace Rig.Interop.Com;

[Flags]
public enum OverlayOptions
{
	kOverlaySupports3DModulation = 0x1
}
