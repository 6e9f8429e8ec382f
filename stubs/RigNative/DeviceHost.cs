// Stand-in for the native device manager (Rig.DeviceManager.dll): see Rig.Native.csproj.
using System.Runtime.InteropServices;

namespace Rig.Native
{
    [ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    public class DeviceHost
    {
        internal static DeviceHost Current;
    }
}
