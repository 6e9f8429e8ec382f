/*
 * Wraps a scanner device for the capture screen. It forwards capture, stop, read, mirror and
 * rotation requests to the device. It re-raises the device's capture-finished and state-changed
 * events on the synchronization context that was current when the wrapper was created. Shutdown
 * detaches those handlers and drops the device, after which the null-guarded properties report no
 * data and pending capture callbacks do nothing.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Media.Imaging;

using Renletec.Common.Utility;

namespace Renletec.Infrastructure.Interactivity.ViewModels {
    using Rig.Interop;
    using Rig.Interop.Com;
    using Rig.Interop.Core;

    sealed internal class ScannerDeviceViewModel : ObservableObject, IDeviceViewModel, IDisposable {
        /// <summary>
        /// Mirror and rotation each step through their array in order and wrap back to the first
        /// entry.
        /// </summary>
        private static readonly MirrorMode[] kMirrorSequence = {
            MirrorMode.LeftRight,
            MirrorMode.UpDown,
            MirrorMode.None
        };
        private static readonly Rotation[] kRotationSequence = {
            Rotation.Clockwise90,
            Rotation.HalfTurn,
            Rotation.Clockwise270,
            Rotation.None
        };
        private ScanerDevice m_scanerDevice;
        /// <summary>
        /// We need to capture synchronization context from scan-device provider object
        /// in order to pass it to 3rd-party driver.
        /// It is probably just main window dispatcher's synchronization context.
        /// </summary>
        private readonly SynchronizationContext m_syncContext = System.Threading.SynchronizationContext.Current;


        public ScannerDeviceViewModel(Device device) {
            m_scanerDevice = device as ScanerDevice;
            m_scanerDevice.ImageCaptureFinished += this.OnImageCaptureFinished;
            m_scanerDevice.StateChanged += this.OnStateChanged;
        }

        public BitmapSource PreviewImage { get; private set; }

        public Device HardwareDevice => m_scanerDevice;

        public string MimeType => (null == m_scanerDevice) ? null : m_scanerDevice.MimeType;

        public string FormatUri => (null == m_scanerDevice) ? null : m_scanerDevice.ImageFormat;

        public bool HasData => (null == m_scanerDevice) ? false : m_scanerDevice.HasData;

        public event EventHandler ImageCaptured;
        public event EventHandler<DeviceStateEventArgs> StateChanged;

        public void Dispose() {
            // Shutdown runs only while a device is held, so a second Dispose does nothing.
            if (null != m_scanerDevice) {
                this.Shutdown();
            }
            GC.SuppressFinalize(this);
        }

        public void StartCapture(ScanResolution resolution) {
            // The resolution is written to the device before capture starts, so each capture uses
            // the value passed here.
            m_scanerDevice.Resolution.Value = resolution;
            m_scanerDevice.StartImageCapture();
        }

        public void StopCapture() {
            m_scanerDevice.StopRunningOperation();
        }

        public void ReadImage(Stream stream, ScanSide side, float lrSplit) {
            // LRSplit is set before ReadData, so the stream written for the requested side uses
            // the split given here.
            m_scanerDevice.LRSplit.Value = lrSplit;
            m_scanerDevice.ReadData(stream, side);
        }

        public void ExecuteNextMirrorMode() {
            // For example, UpDown at index 1 moves to index 2, which is None, and None wraps to
            // index 0, LeftRight. A value not in the array gives -1, which also leads to
            // LeftRight.
            var seqIndex = Array.IndexOf(kMirrorSequence, m_scanerDevice.Mirror.Value);
            seqIndex = (seqIndex + 1) % kMirrorSequence.Length;
            m_scanerDevice.Mirror.Value = kMirrorSequence[seqIndex];

            // instead of doing full refresh, update preview image only
            this.UpdatePreviewImage();
        }

        public void ExecuteNextRotation() {
            // The same cycling applies here: None at index 3 wraps to Clockwise90, and HalfTurn at
            // index 1 moves to Clockwise270.
            var seqIndex = Array.IndexOf(kRotationSequence, m_scanerDevice.Rotation.Value);
            seqIndex = (seqIndex + 1) % kRotationSequence.Length;
            m_scanerDevice.Rotation.Value = kRotationSequence[seqIndex];

            // instead of doing full refresh, update preview image only
            this.UpdatePreviewImage();
        }

        public bool RequestShutdown() {
            return true;
        }

        public void Shutdown() {
            m_scanerDevice.ImageCaptureFinished -= OnImageCaptureFinished;
            m_scanerDevice.StateChanged -= OnStateChanged;
            // From here on, the null-checked properties return null or false and ToString reports
            // a disconnected device.
            m_scanerDevice = null;
        }

        public void UpdateImports() {
            // stubbed implementation
        }

        public override string ToString() {
            return (null == m_scanerDevice)
                ? "Disconnected device"
                : m_scanerDevice.ToString();
        }


        #region Callbacks
        private void OnImageCaptureFinished(object sender, EventArgs e) {

            // The work is posted to the captured context rather than run on the raising thread, so
            // the preview update and ImageCaptured happen there.
            m_syncContext.Post((object _) => {
                // it is possible that device has been disconnected and scan-device's protection lock lost.
                if (null != this.m_scanerDevice) {
                    this.UpdatePreviewImage();
                    this.ImageCaptured?.Invoke(this, EventArgs.Empty);
                }
            }, this);
        }

        private void OnStateChanged(object sender, DeviceStateEventArgs e) {
            m_syncContext.Post((object state) => {
                // The event args travel as the post state and are re-raised with this wrapper as
                // the sender.
                this.StateChanged?.Invoke(this, state as DeviceStateEventArgs);
            }, e);
        }
        #endregion

        #region Implementation
        private void UpdatePreviewImage() {
            // Without data, the previous preview is kept and no change is announced.
            if (m_scanerDevice.HasData) {
                PreviewImage = m_scanerDevice.UpdatePreviewFrame();
                NotifyPropertyChanged(nameof(PreviewImage));
            }
        }
        #endregion
    }

    sealed public class ScannerDeviceViewModelFactory : IDeviceViewModelFactory {
        public IDeviceViewModel CreateViewModel(Device device, string scope) {
            // Returns null for any device that is not a scanner and for any scope other than
            // "RT_Scaner2D".
            if (DeviceType.Scanner != device.DeviceType || "RT_Scaner2D" != scope) {
                return null;
            }

            return new ScannerDeviceViewModel(device);
        }
    }
}
