// Stand-in for the native model engine (Rig.Model.dll): see Rig.Native.csproj.
using System.Runtime.InteropServices;

namespace Rig.Native
{
    [ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    public class ModelEngine
    {
        internal static ModelEngine Current;
    }
}
