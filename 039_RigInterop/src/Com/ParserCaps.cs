/*
 * Parser capability bits, which can be combined with bitwise OR.
 */
using System;

namespace Rig.Interop.Com;

[Flags]
public enum ParserCaps
{
	kParserCanRead = 0x1,
	kParserCanWrite = 0x2,
	kParserReducesGeo = 0x4,
	kParserIsInteractive = 0x8,
	kParserIsAutoImport = 0x10,
	/// <summary>
	/// These three names reuse existing bits (0x2, 0x1, 0x4), so at runtime they are
	/// indistinguishable from the originals.
	/// </summary>
	kParserIsSaveable = kParserCanWrite,
	Reader = kParserCanRead,
	Stream = kParserReducesGeo
}
