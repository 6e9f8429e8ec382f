/*
 * Mirrors a native axis-aligned box as two padded Vec3 corners and converts it to and from a WPF
 * Rect3D, storing the maximum corner where WPF stores a size.
 */
using System.Windows;
using System.Windows.Media.Media3D;
using System.Runtime.InteropServices;


namespace Rig.Interop.Core.Geometry
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct AABox
    {
        [MarshalAs(UnmanagedType.Struct)]
        public Vec3 minimum;

        [MarshalAs(UnmanagedType.Struct)]
        public Vec3 maximum;

        public AABox(Rect3D rect)
        {
            minimum = new Vec3(rect.Location.X, rect.Location.Y, rect.Location.Z);
            // The maximum corner is location plus size, narrowed to float by Vec3; e.g. location
            // (1,2,3) with size (3,4,0) gives maximum (4,6,3).
            maximum = new Vec3(rect.X + rect.SizeX, rect.Y + rect.SizeY, rect.Z + rect.SizeZ);
        }

        public static implicit operator Rect3D(AABox v)
        {
            return new Rect3D(v.minimum.x, v.minimum.y, v.minimum.z,
                              v.maximum.x - v.minimum.x, v.maximum.y - v.minimum.y, v.maximum.z - v.minimum.z);
        }
    }
}
