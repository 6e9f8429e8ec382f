using System.Runtime.InteropServices;

using System.Windows;
using System.Windows.Media.Media3D;

namespace Rig.Interop.Core.Geometry
{
    /// <summary>
    /// This layout takes 16 bytes, because the fourth float pads it to the native stride. AABox and
    /// the property marshalling depend on that size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct Vec3
    {
        [MarshalAs(UnmanagedType.R4)]
        public float x;

        [MarshalAs(UnmanagedType.R4)]
        public float y;

        [MarshalAs(UnmanagedType.R4)]
        public float z;

        /// <summary>
        /// The padding must stay in place even though it is unused, or every later field offset
        /// shifts.
        /// </summary>
        [MarshalAs(UnmanagedType.R4)]
        private float _pad; // padding to match the native layout

        /// <summary>
        /// Construct a new Vec3.
        /// </summary>
        /// <param name="_x">The X value for the vector.</param>
        /// <param name="_y">The Y value for the vector.</param>
        /// <param name="_z">The Z value for the vector.</param>
        public Vec3(double _x, double _y, double _z)
        {
            x = (float)_x;
            y = (float)_y;
            z = (float)_z;
            _pad = 0;
        }

        public static implicit operator Vector3D(Vec3 v)
        {
            return new Vector3D(v.x, v.y, v.z);
        }

        public static implicit operator Point3D(Vec3 v)
        {
            return new Point3D(v.x, v.y, v.z);
        }

        public static implicit operator Size3D(Vec3 v)
        {
            return new Size3D(v.x, v.y, v.z);
        }
    }
}
