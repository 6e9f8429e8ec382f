/*
 * Wraps a hardware camera for the capture dialog: a factory creates the wrapper only for camera
 * devices in the "RT_Camera2D" scope. The wrapper relays preview, capture start, completion and
 * image reads to the device. Preview frames are posted to the synchronization context captured at
 * construction, where they are copied into a reusable WriteableBitmap. Shutdown, also reached
 * through Dispose, stops the preview, unhooks both device events and drops the device; every other
 * device call needs the device still set.
 */
using Renletec.Common.Utility;
using Rig.Interop;
using Rig.Interop.Core;
using System;
using System.IO;
using System.Threading;
using System.Windows.Media.Imaging;

namespace Renletec.Infrastructure.Interactivity.ViewModels
{
  public sealed class CameraDeviceViewModelFactory : IDeviceViewModelFactory
  {
    public IDeviceViewModel CreateViewModel(Rig.Interop.Device device, string scope)
    {
      // Any other device type or scope gives null, so this factory makes no view model for that
      // device.
      return (device.DeviceType == Rig.Interop.Com.DeviceType.DeviceType_Camera &&
              "RT_Camera2D" == scope)
            ? new CameraDeviceViewModel(device) : null;
    }
  }

  sealed class CameraDeviceViewModel : ObservableObject, IDeviceViewModel, IDisposable
  {
    public CameraDeviceViewModel(Rig.Interop.Device device)
    {
      // The device is expected to be a CameraDevice; both handlers stay attached until Shutdown.
      m_cameraDevice = device as Rig.Interop.CameraDevice;
      m_cameraDevice.PreviewFrameReady += OnPreviewFrameReady;
      m_cameraDevice.ImageCaptureFinished += OnImageCaptureFinished;
    }

    public Rig.Interop.Device HardwareDevice
    {
      get
      {
        return m_cameraDevice;
      }
    }

    public string MimeType
    {
      get
      {
        return m_cameraDevice.MimeType;
      }
    }

    public string FormatUri
    {
      get
      {
        return m_cameraDevice.ImageFormat;
      }
    }

    public bool IsKobraDevice
    {
      get
      {
        return m_cameraDevice.IsKobraDevice;
      }
    }

    public WriteableBitmap PreviewImage
    {
      get;
      private set;
    }

    public event EventHandler ImageCaptured;

    public bool RequestShutdown()
    {
      return true;
    }

    public void Shutdown()
    {
      StopPreview();
      m_cameraDevice.PreviewFrameReady -= OnPreviewFrameReady;
      m_cameraDevice.ImageCaptureFinished -= OnImageCaptureFinished;
      m_cameraDevice = null;
    }

    public void UpdateImports()
    {
    }

    public void StartPreview()
    {
      m_cameraDevice.StartPreview();
    }

    public void StopPreview()
    {
      m_cameraDevice.StopRunningOperation();
    }

    public void StartCapture()
    {
      m_cameraDevice.StartImageCapture();
    }

    public void ReadImage(Stream stream)
    {
      m_cameraDevice.ReadData(stream);
    }

    public void ExecuteNextMirrorMode()
    {
      // Cycles vertical, horizontal, none and back. For example, none at index 2 becomes (2+1)%3 =
      // 0, vertical, and a mode not in the list gives IndexOf -1, so it also moves to vertical.
      var index = Array.IndexOf(kMirrorSequence, m_cameraDevice.Mirror.Value);
      index = (index + 1) % kMirrorSequence.Length;
      m_cameraDevice.Mirror.Value = kMirrorSequence[index];
    }

    public void ExecuteNextRotation()
    {
      // Cycles 90, 180, 270, 0. From 270 at index 2 the next value is index 3, 0 degrees, and an
      // unlisted value starts again at 90.
      var index = Array.IndexOf(kRotationSequence, m_cameraDevice.Rotation.Value);
      index = (index + 1) % kRotationSequence.Length;
      m_cameraDevice.Rotation.Value = kRotationSequence[index];
    }

    public override string ToString()
    {
      if (null == m_cameraDevice)
      {
        return "Disconnected device";
      }
      return m_cameraDevice.ToString();
    }

    private void OnPreviewFrameReady(object sender, Rig.Interop.CameraFrameEventArgs e)
    {
      // Posting moves the bitmap work onto the context captured at construction, so the view model
      // must be constructed on a thread that has a current synchronization context.
      m_syncContext.Post(_ =>
      {
        // The bitmap is reallocated and announced only when the frame size changes. A run of
        // 640x480 frames reuses one bitmap, while a switch to 1280x720 creates a new one;
        // otherwise pixels are overwritten in place without a property change.
        if (null == PreviewImage || PreviewImage.PixelWidth != e.Width || PreviewImage.PixelHeight != e.Height)
        {
          PreviewImage = new WriteableBitmap((int)e.Width, (int)e.Height, 96.0, 96.0, System.Windows.Media.PixelFormats.Bgra32, null);
          NotifyPropertyChanged(nameof(PreviewImage));
        }
        PreviewImage.WritePixels(new System.Windows.Int32Rect(0, 0, (int)e.Width, (int)e.Height), e.Data, (int)e.Stride, 0);
      },
      this);
    }

    private void OnImageCaptureFinished(object sender, EventArgs e)
    {
      // Completion without data is treated as an error, so listeners are told only when ReadImage
      // has something to read.
      if (!m_cameraDevice.HasData)
      {
        throw new InvalidOperationException("Camera device does not have image data.");
      }
      ImageCaptured?.Invoke(this, EventArgs.Empty);
    }

    #region IDisposable

    public void Dispose()
    {
      // Shutdown clears m_cameraDevice, so a second Dispose skips it.
      if (null != m_cameraDevice)
      {
        Shutdown();
      }
      GC.SuppressFinalize(this);
    }

    #endregion

    #region Fields

    private static readonly Rig.Interop.Com.MirrorMode[] kMirrorSequence =
    {
      Rig.Interop.Com.MirrorMode.MIRRORMODE_VERTICAL,
      Rig.Interop.Com.MirrorMode.MIRRORMODE_HORIZONTAL,
      Rig.Interop.Com.MirrorMode.MIRRORMODE_NONE
    };

    private static readonly Rig.Interop.Com.Rotation[] kRotationSequence =
    {
      Rig.Interop.Com.Rotation.ROTATION_90,
      Rig.Interop.Com.Rotation.ROTATION_180,
      Rig.Interop.Com.Rotation.ROTATION_270,
      Rig.Interop.Com.Rotation.ROTATION_0
    };

    private Rig.Interop.CameraDevice m_cameraDevice;
    /// <summary>
    /// Captured once, from the thread that constructs the view model.
    /// </summary>
    private readonly SynchronizationContext m_syncContext = SynchronizationContext.Current;

    #endregion
  }
}
