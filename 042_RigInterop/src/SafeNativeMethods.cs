/*
 * Platform-invoke entry points into the native device manager library: one creates a manager from
 * an extension provider and returns an int status, the other destroys it.
 */
using System;
using System.Runtime.InteropServices;
using Rig.Interop.Com;

namespace Rig.Interop
{
	static class SafeNativeMethods
	{
		[DllImport("Rig.DeviceManager.dll", EntryPoint = "rigCreateDeviceManager", CallingConvention = CallingConvention.StdCall)]
		public static extern int CreateDeviceManager([In, MarshalAs(UnmanagedType.Interface)] Object extensionProvider, out IDeviceManager manager);

		[DllImport("Rig.DeviceManager.dll", EntryPoint = "rigDestroyDeviceManager", CallingConvention = CallingConvention.StdCall)]
		public static extern void DestroyDeviceManager();
	}
}
