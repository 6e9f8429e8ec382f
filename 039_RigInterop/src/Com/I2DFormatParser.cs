namespace Rig.Interop.Com;

using System;
using System.Runtime.InteropServices;

/// <summary>
/// A native 2D (overlay) parser. Managed code only hands it on to the engine's overlay control, so
/// no member is declared. The tree holds no IID for it: this one is chosen here and must match the
/// engine that is loaded.
/// </summary>
[ComImport,
    Guid("7994a1ca-b0a8-402d-b2bc-9b482ca0ab49"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]

public interface I2DFormatParser
{
}
