/*
 * Wraps a native camera device so that managed callers can start still or preview capture, read
 * image data into a Stream, and adjust mirror, rotation and dpi through bound properties.
 * Initialize takes the camera interface from the base device's COM pointer and attaches two native
 * callbacks. Those callbacks are raised again as ImageCaptureFinished and PreviewFrameReady.
 * Dispose detaches the callbacks and clears the interface before the base class disposes. Until
 * Initialize runs, and after Dispose, the capture and read methods throw.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

using Rig.Interop.Com;

namespace Rig.Interop {
    public class CameraDevice : Device {
        public event EventHandler<EventArgs> ImageCaptureFinished;

        /// <summary>
        /// Held in a readonly field so that the same delegate instance is handed to both attach and
        /// detach, and stays referenced by this object while the native side holds it.
        /// </summary>
        private readonly CameraEventDelegate m_imageCaptureFinished;

        public event EventHandler<CameraFrameEventArgs> PreviewFrameReady;

        private readonly CameraFrameEventDelegate m_previewReady;

        public CameraDevice(IDevice device) :
            base(device) {

            m_imageCaptureFinished = new CameraEventDelegate(InternalImageCaptured);
            m_previewReady = new CameraFrameEventDelegate(InternalPreviewReady);

            Mirror = new Property<MirrorMode>("camera/mirror");
            Rotation = new Property<Rig.Interop.Com.Rotation>("camera/rotation");
            DpiX = new Property<float>("camera/dpiX");
            DpiY = new Property<float>("camera/dpiY");
        }

        /// <summary>
        /// Does the camera currently have image data available?
        /// </summary>
        public bool HasData {
            get {
                // Calls straight into the camera interface with no null check, so reading this
                // before Initialize or after Dispose fails with a null reference.
                return CameraInterface.hasData();
            }
        }

        /// <summary>
        /// The image format in use.
        /// </summary>
        public string ImageFormat {
            get {
                // The native call returns a pointer to a UTF-16, null-terminated string, which is
                // copied into a managed string; a zero pointer yields null.
                return Marshal.PtrToStringUni(CameraInterface.getImageFormat());
            }
        }

        /// <summary>
        /// The mime type of the image data in use.
        /// </summary>
        public string MimeType {
            get {
                return Marshal.PtrToStringUni(CameraInterface.getMimeType());
            }
        }

        /// <summary>
        /// Mirror mode for captured image
        /// </summary>
        public Property<Rig.Interop.Com.MirrorMode> Mirror { get; private set; }

        /// <summary>
        /// Rotation mode for captured image
        /// </summary>
        public Property<Rig.Interop.Com.Rotation> Rotation { get; private set; }

        /// <summary>
        /// Horizontal dpi setting for captured image. This is image metadata.
        /// </summary>
        public Property<float> DpiX { get; private set; }

        /// <summary>
        /// Vertical dpi setting for capture image. This is image metadata.
        /// </summary>
        public Property<float> DpiY { get; private set; }

        /// <summary>
        /// Is this a Kobra Camera?
        /// </summary>
        public bool IsKobraDevice { get; private set; }

        /// <summary>
        /// Null before Initialize and again after Dispose; the capture and read methods check this
        /// and throw InvalidComObjectException in that state.
        /// </summary>
        internal ICameraDevice CameraInterface { get; private set; }

        public void StartImageCapture() {
            if (CameraInterface == null) {
                throw new InvalidComObjectException();
            }

            CameraInterface.startImageCapture();
        }

        public void StartPreview() {
            if (CameraInterface == null) {
                throw new InvalidComObjectException();
            }

            CameraInterface.startPreviewCapture();
        }

        public void ReadData(Stream stream) {
            if (CameraInterface == null) {
                throw new InvalidComObjectException();
            }

            // The caller's stream is wrapped in a StreamAdaptor so the native readData call can
            // work with it; the caller keeps ownership of the stream.
            CameraInterface.readData(new StreamAdaptor(stream));
        }

        protected internal override void Initialize() {
            base.Initialize();

            // A direct cast rather than as, so a device whose COM object lacks the camera
            // interface fails here with InvalidCastException.
            CameraInterface = (ICameraDevice)ComPointer;
            // The event interface is optional; without it the device still works, but neither
            // managed event is ever raised.
            var evInterface = ComPointer as ICameraInteropEvents;
            if (null != evInterface) {
                evInterface.attachImageCaptureFinished(m_imageCaptureFinished);
                evInterface.attachPreviewFrameReady(m_previewReady);
            }
        }

        protected override void Dispose(bool disposing) {
            // Detach must happen while ComPointer is still set, which is why it runs before
            // base.Dispose.
            var evInterface = ComPointer as ICameraInteropEvents;
            if (null != evInterface) {
                evInterface.detachImageCaptureFinished(m_imageCaptureFinished);
                evInterface.detachPreviewFrameReady(m_previewReady);
            }

            CameraInterface = null;
            base.Dispose(disposing);
        }

        protected override void RegisterProperties() {
            base.RegisterProperties();
            Properties.BindProperty(Mirror);
            Properties.BindProperty(Rotation);
            Properties.BindProperty(DpiX);
            Properties.BindProperty(DpiY);
            // Read once during registration, not bound, so later changes to this value on the
            // device are not reflected.
            IsKobraDevice = Properties.Value<bool>("camera/is_kobra");
        }

        private void InternalImageCaptured(ICameraDevice device) {
            ImageCaptureFinished?.Invoke(this, EventArgs.Empty);
        }

        private void InternalPreviewReady(ICameraDevice device, ref Rig.Interop.Com.FrameData data) {
            // The frame is passed by ref and copied at once into managed memory, so handlers keep
            // valid data after the callback returns.
            PreviewFrameReady?.Invoke(this, new CameraFrameEventArgs(ref data));
        }
    }

    public class CameraFrameEventArgs : EventArgs {
        internal CameraFrameEventArgs(ref Rig.Interop.Com.FrameData frame) {
            Width = frame.width;
            Height = frame.height;
            Stride = frame.stride;

            // One buffer row per image line at the padded stride, for example 480 rows at stride
            // 1920 give 921600 bytes; Width is not used in the size.
            Data = new byte[Height * Stride];
            Marshal.Copy(frame.data, Data, 0, Data.Length);
        }

        public uint Width { get; private set; }

        public uint Height { get; private set; }

        public uint Stride { get; private set; }

        public byte[] Data { get; private set; }
    }
}
