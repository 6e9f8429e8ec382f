/*
 * Loads any COM object into a preview and resets it.
 */
using System.Runtime.InteropServices;

namespace Rig.Interop.Com
{
    [ComImport]
    [Guid("4cc6f594-be76-4d6c-88ea-dd2ed283e292")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IPreviewModel
    {
        /// <summary>
        /// A failing HRESULT here becomes an exception.
        /// </summary>
        void load([In][MarshalAs(UnmanagedType.IUnknown)] object pObject);
        [PreserveSig] void reset();
    }
}
