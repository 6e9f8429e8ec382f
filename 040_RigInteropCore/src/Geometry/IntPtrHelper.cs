/*
 * Turns a native pointer to an AABox into a Rect3D, returning Rect3D.Empty for a zero pointer
 * instead of reading memory.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media.Media3D;

namespace Rig.Interop.Core.Geometry
{
    public static class IntPtrHelper
    {
        public static Rect3D AsRect3D(this System.IntPtr ptr)
        {
            if (ptr == System.IntPtr.Zero)
            {
                return Rect3D.Empty;
            }
            return Marshal.PtrToStructure<AABox>(ptr);
        }
    }
}
