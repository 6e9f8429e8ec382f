/*
 * Declares per-layer overlay control: a parser is loaded into a numbered layer, queried and
 * unloaded, with the layer count read separately.
 */
using System.Runtime.InteropServices;

namespace Rig.Interop.Com
{
    [Guid("5324eb87-f81b-417d-a0bd-1ced8fa5ec47")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    internal interface IOverlayControl
    {
        /// <summary>
        /// Not PreserveSig, so a failed load surfaces as an exception.
        /// </summary>
        void load(
            [In] uint layer,
            [In] [MarshalAs(UnmanagedType.Interface)]
            I2DFormatParser parser
        );

        [PreserveSig]
        void unload([In] uint layer);

        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I1)]
        bool isLoaded([In] uint layer);

        I2DFormatParser getCurrentParser([In] uint layer);

        [PreserveSig]
        uint getLayerCount();
    }

}
