/*
 * Declares image formats and an offscreen target whose buffer is read as a raw pointer or saved to
 * a stream.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Rig.Interop.Com
{
    public enum ImageFormat
    {
        /// <summary>
        /// Numbering starts at 1, so JPG is 2 and PNG is 3.
        /// </summary>
        kFormatBMP = 1,
        kFormatJPG,
        kFormatPNG
    };

    [Guid("7d9966a4-28e5-481d-a403-c73dffd326c9")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    internal interface IOffscreenRenderTarget
    {
        [PreserveSig]
        nint getBuffer();

        void saveBuffer(
            [In] [MarshalAs(UnmanagedType.Interface)]IStream stream, 
            [In]ImageFormat fmt, 
            [In]float dpi);
    }

}
