/*
 * Eight sequential ushort date and time fields; their order defines the 16-byte layout that native
 * code reads.
 */
using System.Runtime.InteropServices;

namespace Rig.Interop.Core;

[StructLayout(LayoutKind.Sequential)]
internal struct SystemTime
{
	public ushort Year;

	public ushort Month;

	public ushort DayOfWeek;

	public ushort Day;

	public ushort Hour;

	public ushort Minute;

	public ushort Second;

	public ushort Millisecond;
}
