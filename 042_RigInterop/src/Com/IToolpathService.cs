using System;
using System.Runtime.InteropServices;

namespace Rig.Interop.Com
{
    /// <summary>
    /// Milling strategies of a machine model, served by the plug-in factory
    /// "rig://classname/toolpath_service". The tree holds no IID for it: this one is chosen here and
    /// must match the plug-in that is loaded.
    /// </summary>
    [Guid("4e09bac0-28a0-403b-b997-3fb2ba9a4bf2")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IToolpathService
    {
        INativeResourceDescriptor resolveStrategy([In, MarshalAs(UnmanagedType.LPWStr)] string model, [In] ref Guid profileId);

        INativeResourceDescriptorIterator enumStrategies([In, MarshalAs(UnmanagedType.LPWStr)] string model);
    }
}
