/*
 * Holds a color as four sequential floats in the 0..1 range and converts it to and from the byte
 * channels of a WPF Color.
 */
using System.Runtime.InteropServices;
using System.Windows.Media;

namespace Rig.Interop.Core.Geometry
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct NColor
    {
        [MarshalAs(UnmanagedType.R4)]
        public float r;

        [MarshalAs(UnmanagedType.R4)]
        public float g;

        [MarshalAs(UnmanagedType.R4)]
        public float b;

        [MarshalAs(UnmanagedType.R4)]
        public float a;

        public NColor(Color c)
        {
            r = c.R / 255.0f;
            g = c.G / 255.0f;
            b = c.B / 255.0f;
            a = c.A / 255.0f;
        }

        public static implicit operator Color(NColor v)
        {
            // The casts truncate instead of rounding, so a channel of 0.999 becomes 254; FromArgb
            // takes alpha first.
            return Color.FromArgb(
                (byte)(255 * v.a),
                (byte)(255 * v.r),
                (byte)(255 * v.g),
                (byte)(255 * v.b));
        }
    }
}
