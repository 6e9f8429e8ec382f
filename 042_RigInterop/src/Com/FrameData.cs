/*
 * Sequentially laid-out frame record filled by native code: pixel width and height, row stride,
 * horizontal and vertical dpi, and a pointer to the pixel memory.
 */
using System;
using System.Runtime.InteropServices;

namespace Rig.Interop.Com
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	struct FrameData
	{
		[MarshalAs(UnmanagedType.U4)]
		public uint width;
		[MarshalAs(UnmanagedType.U4)]
		public uint height;
		[MarshalAs(UnmanagedType.U4)]
		public uint stride;
		[MarshalAs(UnmanagedType.R4)]
		public float dpiX;
		[MarshalAs(UnmanagedType.R4)]
		public float dpiY;
		[MarshalAs(UnmanagedType.SysInt)]
		public IntPtr data;

		public FrameData(uint w, uint h)
		{
			this.width = w;
			this.height = h;
			// Four bytes per pixel and no row padding, so width 640 gives stride 2560.
			this.stride = w * 4;
			this.dpiX = 96.0f;
			this.dpiY = 96.0f;
			this.data = IntPtr.Zero;
		}
	}
}
