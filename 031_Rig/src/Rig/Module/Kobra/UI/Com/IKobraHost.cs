using System;
using System.Runtime.InteropServices;

namespace Rig.Module.Kobra.UI.Com
{
    /// <summary>
    /// Defnes the Kobra interface which will be invoked by the kobra window.
    /// </summary>
    [ComImport]
    [Guid("b8114aad-9212-4bd8-addf-6b48cf24b70e")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IKobraHost
    {
        /// <summary>
        /// Updates the live stream.  It equals to SetBitmap.
        /// </summary>
        /// <param name="pFrame">The frame pointer.</param>
        void updateLiveStream([In] IntPtr pFrame);

        /// <summary>
        /// Measures this instance.
        /// </summary>
        void measure();

        /// <summary>
        /// Notifies the UI closed.
        /// </summary>
        void notifyUIClosed();
    }
}
