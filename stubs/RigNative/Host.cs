// Stand-in for the native engine (see Rig.Native.csproj): rignative.c calls Host.Call for each of the
// native libraries' entry points and hands the object it returns to the caller as a native COM object.
using System;
using System.Runtime.InteropServices;

namespace Rig.Native
{
    static class Host
    {
        static IntPtr Call(string entry, IntPtr argument)
        {
            switch (entry)
            {
                case "rigCreatePluginManager": return Wrap(new PluginHost());
                case "rigCreateModelEngine": return Wrap(new ModelEngine());
                case "rigCreateDeviceManager": return Wrap(new DeviceHost());
            }
            return IntPtr.Zero;
        }

        /// <summary>The native COM object for a managed one, so the program's casts and releases work on it.</summary>
        public static IntPtr Wrap(object value)
        {
            return value == null ? IntPtr.Zero : rigWrap(Marshal.GetIUnknownForObject(value));
        }

        /// <summary>A runtime callable wrapper of an object the program handed in, to call it through the interface copies here.</summary>
        public static T Rcw<T>(object value)
        {
            var native = Wrap(value);
            try
            {
                return (T)Marshal.GetObjectForIUnknown(native);
            }
            finally
            {
                Marshal.Release(native);
            }
        }

        [DllImport("RigNative")]
        static extern IntPtr rigWrap(IntPtr inner);
    }
}
