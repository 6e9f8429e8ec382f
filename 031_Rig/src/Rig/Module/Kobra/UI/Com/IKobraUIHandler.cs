using System.Runtime.InteropServices;

namespace Rig.Module.Kobra.UI.Com
{
    /// <summary>
    /// Defines the main UI entrance.
    /// </summary>
    [ComImportAttribute()]
    [GuidAttribute("aa507672-2e18-464d-90d4-9ba957443f3f")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IKobraUIHandler
    {
        /// <summary>
        /// Runs the ui.
        /// </summary>
        /// <param name="host">The host.</param>
        void runUI([In, MarshalAs(UnmanagedType.IUnknown)] object host);
    }
}
