/*
 * Fixed string keys naming a host window handle property and a toolpath service type.
 */
namespace Rig.Interop.Com
{
	static class HardwarePropertyConstants
	{
		public const string DEVMAN_PROPERTY_HWND_HOST = "devman/host/hwnd";
		public const string TYPENAME_TOOLPATH_SERVICE = "rig://classname/toolpath_service";
	}
}
