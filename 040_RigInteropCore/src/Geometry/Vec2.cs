/*
 * Two sequential floats matching a native 2D value; the constructor narrows doubles to float, and
 * the operators widen them back to a WPF Vector or Point with the same coordinates.
 */
using System.Runtime.InteropServices;
using System.Windows;

namespace Rig.Interop.Core.Geometry
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct Vec2
    {
        [MarshalAs(UnmanagedType.R4)]
        public float x;

        [MarshalAs(UnmanagedType.R4)]
        public float y;

        public Vec2(double _x, double _y)
        {
            x = (float)_x;
            y = (float)_y;
        }

        public static implicit operator Vector(Vec2 v)
        {
            return new Vector(v.x, v.y);
        }

        public static implicit operator Point(Vec2 v)
        {
            return new Point(v.x, v.y);
        }
    }
}
